using Opc.Ua;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Extension methods for the UA ConditionNode class.
    /// </summary>
    public static class OpcConditionNodeExtension
    {
        /// <summary>
        /// Calls method AddComment on the condition.
        /// </summary>
        public static void AddComment(this OpcConditionNode conditionNode, OpcClient client, OpcText comment)
        {
            ArgumentGuard.NotNull(conditionNode, StringResources.Lookup(414793955), false);
            ArgumentGuard.NotNull(client, StringResources.Lookup(414793974), false);

            // The client is used only for its SystemContext; the node performs the method call
            // itself.
            conditionNode.AddComment(client.SystemContext, comment);
        }

        /// <summary>
        /// Calls method AddComment on the condition.
        /// </summary>
        public static void AddComment(this OpcConditionNode conditionNode, OpcClient client, byte[] eventId, OpcText comment)
        {
            ArgumentGuard.NotNull(conditionNode, StringResources.Lookup(414793955), false);
            ArgumentGuard.NotNull(client, StringResources.Lookup(414793974), false);

            conditionNode.AddComment(client.SystemContext, eventId, comment);
        }

        /// <summary>
        /// Calls method Disable on the condition.
        /// </summary>
        public static void Disable(this OpcConditionNode conditionNode, OpcClient client)
        {
            ArgumentGuard.NotNull(conditionNode, StringResources.Lookup(414793955), false);
            ArgumentGuard.NotNull(client, StringResources.Lookup(414793974), false);

            conditionNode.Disable(client.SystemContext);
        }

        /// <summary>
        /// Calls method Enable on the condition.
        /// </summary>
        public static void Enable(this OpcConditionNode conditionNode, OpcClient client)
        {
            ArgumentGuard.NotNull(conditionNode, StringResources.Lookup(414793955), false);
            ArgumentGuard.NotNull(client, StringResources.Lookup(414793974), false);

            conditionNode.Enable(client.SystemContext);
        }
    }
}
