namespace Opc.DaldaNix.Client;

/// <summary>
/// Extends the <see cref="OpcDialogCondition"/> with additional methods 
/// which use the <see cref="OpcClient"/>.
/// </summary>
public static class OpcDialogConditionExtension {

    /// <summary>
    /// Sends the chosen response index to the dialog condition's Respond method.
    /// </summary>
    public static void Respond(this OpcDialogCondition condition, OpcClient client, int selectedResponse) {
        ArgumentGuard.ThrowIfNullDeep(condition, nameof(condition), false);
        ArgumentGuard.ThrowIfNullDeep(client, nameof(client), false);

        // The index is passed as given without any range check against the dialog's options.
        client.CallMethod(condition.NodeId, Opc.Ua.MethodIds.DialogConditionType_Respond, selectedResponse);
    }
}
