namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides extensions to the <see cref="OpcDialogCondition"/> class.
    /// </summary>
    public static class OpcDialogConditionExtension
    {
        /// <summary>
        /// <para>Implements a standard <see cref="OpcDialogCondition"/> response.</para>
        /// <para></para>
        /// <para>This method corresponds to the Respond defined in the OPC UA specification Part 9.</para>
        /// </summary>
        /// <param name="condition">Specifies the instance of a dialog condition.</param>
        /// <param name="client">Specifies the application client.</param>
        /// <param name="selectedResponse">Specifies the response selected by the Client. This is one of the 
        /// <see cref="OpcDialogCondition.ResponseOptionSet"/> listed in the Condition.</param>
        public static void Respond(this OpcDialogCondition condition, OpcClient client, int selectedResponse)
        {
            // Both arguments are checked before anything is sent to the server.
            ArgumentGuard.ThrowIfNull(condition, StringResources.ArgumentName.condition);
            // The client is required because the call is made over its session.
            ArgumentGuard.ThrowIfNull(client, StringResources.ArgumentName.client);

            // The response index is passed without checking it against the condition's response
            // options; the server decides whether it is valid.
            client.CallMethod(condition.NodeId, (OpcNodeId)Opc.Ua.MethodIds.DialogConditionType_Respond, new object[] { selectedResponse });
        }
    }
}
