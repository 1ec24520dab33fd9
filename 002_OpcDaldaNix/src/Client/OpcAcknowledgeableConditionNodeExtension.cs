/*
 * Acknowledges or confirms a condition held as a node object by passing the work to the node's own
 * Acknowledge and Confirm methods, together with the client's system context. Every method first
 * checks that the node and the client are given. The overloads that take an event identifier pass
 * it on as well.
 */
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    public static class OpcAcknowledgeableConditionNodeExtension
    {
        public static void Acknowledge(
            this OpcAcknowledgeableConditionNode conditionNode,
            OpcClient client,
            OpcText comment)
        {
            ArgumentGuard.NotNull(conditionNode, nameof(conditionNode), false);
            ArgumentGuard.NotNull(client, nameof(client), false);

            // The client's SystemContext is the only client state the node method receives for
            // this call.
            conditionNode.Acknowledge(client.SystemContext, comment);
        }

        public static void Acknowledge(
            this OpcAcknowledgeableConditionNode  conditionNode,
            OpcClient client,
            byte[] eventId,
            OpcText comment)
        {
            ArgumentGuard.NotNull(conditionNode, nameof(conditionNode), false);
            ArgumentGuard.NotNull(client, nameof(client), false);

            // The explicit eventId goes to the node's overload that takes the event to
            // acknowledge.
            conditionNode.Acknowledge(client.SystemContext, eventId, comment);
        }

        public static void Confirm(
            this OpcAcknowledgeableConditionNode conditionNode,
            OpcClient client,
            OpcText comment)
        {
            ArgumentGuard.NotNull(conditionNode, nameof(conditionNode), false);
            ArgumentGuard.NotNull(client, nameof(client), false);

            conditionNode.Confirm(client.SystemContext, comment);
        }

        public static void Confirm(
            this OpcAcknowledgeableConditionNode conditionNode,
            OpcClient client,
            byte[] eventId,
            OpcText comment)
        {
            ArgumentGuard.NotNull(conditionNode, nameof(conditionNode), false);
            ArgumentGuard.NotNull(client, nameof(client), false);

            // The explicit eventId goes to the node's overload that takes the event to confirm.
            conditionNode.Confirm(client.SystemContext, eventId, comment);
        }
    }
}
