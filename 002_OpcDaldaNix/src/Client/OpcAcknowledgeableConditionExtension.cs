/*
 * Acknowledges or confirms an acknowledgeable condition on the server by calling the Acknowledge
 * or Confirm method of the condition's node through the client. Each method first checks the
 * condition and the client, then sends an event identifier and a comment as the two input
 * arguments. The overloads without an event identifier take it from the condition itself.
 */
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    public static class OpcAcknowledgeableConditionExtension
    {
        public static void Acknowledge(
            this OpcAcknowledgeableCondition condition,
            OpcClient client,
            OpcText comment)
        {
            ArgumentGuard.NotNull(condition, nameof(condition), false);
            ArgumentGuard.NotNull(client, nameof(client), false);

            // The condition's current EventId is sent as the event to acknowledge. The comment is
            // unwrapped to its LocalizedText content, so the call carries the underlying type.
            client.CallMethod(condition.NodeId, MethodIds.AcknowledgeableConditionType_Acknowledge,
                condition.EventId,
                ContainerUnwrapper.ContentOrDefault<LocalizedText>(comment));
        }

        public static void Acknowledge(
            this OpcAcknowledgeableCondition condition,
            OpcClient client,
            byte[] eventId,
            OpcText comment)
        {
            ArgumentGuard.NotNull(condition, nameof(condition), false);
            ArgumentGuard.NotNull(client, nameof(client), false);

            // The caller's eventId is sent instead of the condition's own, so a different event
            // identifier can be acknowledged on the same condition node.
            client.CallMethod(condition.NodeId, MethodIds.AcknowledgeableConditionType_Acknowledge,
                eventId,
                ContainerUnwrapper.ContentOrDefault<LocalizedText>(comment));
        }

        public static void Confirm(
            this OpcAcknowledgeableCondition condition,
            OpcClient client,
            OpcText comment)
        {
            ArgumentGuard.NotNull(condition, nameof(condition), false);
            ArgumentGuard.NotNull(client, nameof(client), false);

            // The same call pattern as acknowledging, but it targets the Confirm method with the
            // condition's current EventId.
            client.CallMethod(condition.NodeId, MethodIds.AcknowledgeableConditionType_Confirm,
                condition.EventId,
                ContainerUnwrapper.ContentOrDefault<LocalizedText>(comment));
        }

        public static void Confirm(
            this OpcAcknowledgeableCondition condition,
            OpcClient client,
            byte[] eventId,
            OpcText comment)
        {
            ArgumentGuard.NotNull(condition, nameof(condition), false);
            ArgumentGuard.NotNull(client, nameof(client), false);

            client.CallMethod(condition.NodeId, MethodIds.AcknowledgeableConditionType_Confirm,
                eventId,
                comment);
        }
    }
}
