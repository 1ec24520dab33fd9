/*
 * Null-tolerant helpers read a container's content and return the default value instead of
 * throwing when the container or its content is missing.
 */
namespace Opc.DaldaNix
{
	using System.Diagnostics;

	internal static partial class OpcContainerExtensions
	{
		[DebuggerStepThrough]
		public static T GetContent<T>(this IOpcContainer<T> container)
		{
			if (container is null || container.Content is null)
			{
				return default;
			}

			return container.Content;
		}

		[DebuggerStepThrough]
		public static object GetContent(this IOpcContainer container)
		{
			if (container is null)
			{
				return null;
			}

			return container.Content;
		}

		[DebuggerStepThrough]
		public static T GetContent<T>(this IOpcContainer container)
		{
			var content = container is null ? null : container.Content;

			// The type test also fails on null, so a missing container, null content or content of
			// another type all give default(T).
			if (content is T typeContent)
			{
				return typeContent;
			}

			return default;
		}

		[DebuggerStepThrough]
		public static T GetNodeState<T>(this IOpcNodeContainer<T> container)
			where T : Opc.Ua.NodeState
		{
			return container.GetContent();
		}

		[DebuggerStepThrough]
		public static Opc.Ua.NodeState GetNodeState(this IOpcNodeContainer<Opc.Ua.NodeState> container)
		{
			return container.GetContent();
		}
	}
}
