using Opc.Ua;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix.Client
{
	/// <summary>
	/// Extension methods for the UA condition type.
	/// </summary>
	public static class OpcConditionExtension
	{
		/// <summary>
		/// Calls method AddComment on the condition.
		/// </summary>
		public static void AddComment(this OpcCondition condition, OpcClient client, OpcText comment)
		{
			ArgumentGuard.NotNull(condition, StringResources.Lookup(414793926), false);
			ArgumentGuard.NotNull(client, StringResources.Lookup(414793974), false);

			// A null comment is passed on as the default LocalizedText rather than rejected.
			client.CallMethod(
				condition.NodeId,
				MethodIds.ConditionType_AddComment,
				condition.EventId, ContainerUnwrapper.ContentOrDefault<LocalizedText>(comment));
		}

		/// <summary>
		/// Calls method AddComment on the condition.
		/// </summary>
		public static void AddComment(this OpcCondition condition, OpcClient client, byte[] eventId, OpcText comment)
		{
			ArgumentGuard.NotNull(condition, StringResources.Lookup(414793926), false);
			ArgumentGuard.NotNull(client, StringResources.Lookup(414793974), false);

			client.CallMethod(
				condition.NodeId,
				MethodIds.ConditionType_AddComment,
				eventId, ContainerUnwrapper.ContentOrDefault<LocalizedText>(comment));
		}

		/// <summary>
		/// Calls method Disable on the condition.
		/// </summary>
		public static void Disable(this OpcCondition condition, OpcClient client)
		{
			ArgumentGuard.NotNull(condition, StringResources.Lookup(414793926), false);
			ArgumentGuard.NotNull(client, StringResources.Lookup(414793974), false);

			// Disable and Enable need only the condition node; no event id or arguments are sent.
			client.CallMethod(
				condition.NodeId,
				MethodIds.ConditionType_Disable);
		}

		/// <summary>
		/// Calls method Enable on the condition.
		/// </summary>
		public static void Enable(this OpcCondition condition, OpcClient client)
		{
			ArgumentGuard.NotNull(condition, StringResources.Lookup(414793926), false);
			ArgumentGuard.NotNull(client, StringResources.Lookup(414793974), false);

			client.CallMethod(
				condition.NodeId,
				MethodIds.ConditionType_Enable);
		}
	}
}
