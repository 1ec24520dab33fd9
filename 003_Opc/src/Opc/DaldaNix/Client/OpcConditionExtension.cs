/*
 * Runs standard OPC UA condition methods on the server through the given client. Each method first
 * rejects a null condition or client, then calls the method on the condition's node with the
 * matching method id from Opc.Ua.MethodIds. The two AddComment overloads differ only in which
 * event id is sent: the condition's own EventId or one the caller passes. The comment is unwrapped
 * to its Opc.Ua LocalizedText content before the call.
 */
namespace Opc.DaldaNix.Client;

/// <summary>
/// Extends the <see cref="OpcCondition"/> with additional methods 
/// which use the <see cref="OpcClient"/>.
/// </summary>
public static class OpcConditionExtension {
    
    public static void AddComment(this OpcCondition condition, OpcClient client, OpcText comment) {
        ArgumentGuard.ThrowIfNullDeep(condition, nameof(condition), false);
        ArgumentGuard.ThrowIfNullDeep(client, nameof(client), false);

        // The condition's stored EventId is sent, so the comment refers to the event this
        // condition object last held.
        client.CallMethod(condition.NodeId, Opc.Ua.MethodIds.ConditionType_AddComment, condition.EventId, ContainerUnwrapper.GetContent<Opc.Ua.LocalizedText>(comment));
    }

    public static void AddComment(this OpcCondition condition, OpcClient client, byte[] eventId, OpcText comment) {
        ArgumentGuard.ThrowIfNullDeep(condition, nameof(condition), false);
        ArgumentGuard.ThrowIfNullDeep(client, nameof(client), false);

        // The caller's eventId is sent as given in place of the condition's own.
        client.CallMethod(condition.NodeId, Opc.Ua.MethodIds.ConditionType_AddComment, eventId, ContainerUnwrapper.GetContent<Opc.Ua.LocalizedText>(comment));
    }
    
    public static void Disable(this OpcCondition condition, OpcClient client) {
        ArgumentGuard.ThrowIfNullDeep(condition, nameof(condition), false);
        ArgumentGuard.ThrowIfNullDeep(client, nameof(client), false);

        // Disable and Enable send no input arguments beyond the node and the method id.
        client.CallMethod(condition.NodeId, Opc.Ua.MethodIds.ConditionType_Disable);
    }

    public static void Enable(this OpcCondition condition, OpcClient client) {
        ArgumentGuard.ThrowIfNullDeep(condition, nameof(condition), false);
        ArgumentGuard.ThrowIfNullDeep(client, nameof(client), false);

        client.CallMethod(condition.NodeId, Opc.Ua.MethodIds.ConditionType_Enable);
    }

}
