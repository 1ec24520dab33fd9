namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the method called when a comment is added to (or a condition is acknowledged or confirmed
    /// with a comment for) the event of the identifier specified.
    /// </summary>
    /// <param name="context">The context of the condition node the call is made for.</param>
    /// <param name="eventId">The identifier of the event.</param>
    /// <param name="comment">The comment.</param>
    /// <returns>The status of the call.</returns>
    public delegate OpcStatusCode OpcAddCommentCallback(OpcNodeContext<OpcConditionNode> context, byte[] eventId, OpcText comment);
}
