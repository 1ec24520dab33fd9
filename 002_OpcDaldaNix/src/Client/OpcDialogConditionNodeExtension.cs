namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides extensions to the <see cref="OpcDialogConditionNode"/> class.
    /// </summary>
    public static class OpcDialogConditionNodeExtension
    {
        /// <summary>
        /// <para>Implements a standard response to a dialog condition.</para>
        /// <para></para>
        /// <para>The node's EventNotifier is set to indicate a dialog condition. The node also has methods 
        /// defined for responding to the dialog. They are meant to be called by the server when the method call 
        /// comes from the UA Client (most likely on behalf of the user), not when the server itself wants to 
        /// respond. Clients can also call this method and provide the appropriate parameters. This method is 
        /// called <b>Respond()</b>, as defined in the OPC UA specification Part 9.</para>
        /// </summary>
        /// <param name="conditionNode">Specifies the instance of a dialog condition node.</param>
        /// <param name="client">Specifies the application client.</param>
        /// <param name="selectedResponse">Specifies the response selected by the Client. This is one of the 
        /// ResponseOptionsSet listed in the Condition.</param>
        public static void Respond(this OpcDialogConditionNode conditionNode, OpcClient client, int selectedResponse)
        {
            // Both arguments are checked before the node is asked to respond.
            ArgumentGuard.ThrowIfNull(conditionNode, StringResources.ArgumentName.conditionNode);
            // The client supplies the system context the node call needs.
            ArgumentGuard.ThrowIfNull(client, StringResources.ArgumentName.client);

            // Unlike the condition overload, this goes through the node object with the client's
            // system context rather than calling the method directly.
            conditionNode.Respond(client.SystemContext, selectedResponse);
        }
    }
}
