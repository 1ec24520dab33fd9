namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the method called when a client responds to a dialog condition.
    /// </summary>
    /// <param name="context">The context of the dialog condition node the response is made for.</param>
    /// <param name="selectedResponse">The index of the response option selected.</param>
    /// <returns>The status of the response; a good status records the response.</returns>
    public delegate OpcStatusCode OpcDialogRespondCallback(OpcNodeContext<OpcDialogConditionNode> context, int selectedResponse);
}
