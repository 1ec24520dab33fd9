using Opc.Ua;

namespace Opc.DaldaNix
{
    using System;

    /// <summary>
    /// Represents a snapshot of an OPC UA object node modelling events.
    /// </summary>
    public class OpcEventNodeSnapshot : OpcInstanceNodeSnapshot
    {
        internal OpcEventNodeSnapshot(OpcContext context, InstanceStateSnapshot snapshot)
            : base(context, snapshot)
        {
        }

        /// <summary>
        /// Gets the typed type definition id describing which event description this instance is based upon.
        /// </summary>
        public OpcNodeId EventTypeId
            => (OpcNodeId)((IOpcContainer<InstanceStateSnapshot>)this).Content.TypeDefinitionId;

        /// <summary>
        /// Creates new event node snapshot with the specified context and source event node.
        /// </summary>
        /// <param name="context">The current context.</param>
        /// <param name="node">The event node.</param>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> is <see langword="null" />.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="node"/> is <see langword="null" />.</exception>
        public static OpcEventNodeSnapshot Create(OpcContext context, OpcEventNode node)
        {
            ArgumentGuard.Argument(context, nameof(context), false);
            ArgumentGuard.Argument(node, nameof(node), false);

            var snapshot = new InstanceStateSnapshot();

            // The snapshot copies the node's native instance state through the context's system
            // context.
            snapshot.Initialize(((IOpcContainer<ISystemContext>)context).Content, OpcContainerExtensions.NodeContent<BaseInstanceState>(node));

            return new OpcEventNodeSnapshot(context, snapshot);
        }

        /// <summary>
        /// Reuses a wrapper already stored as the snapshot handle so one native snapshot maps to
        /// one wrapper.
        /// </summary>
        internal static OpcEventNodeSnapshot FromSnapshot(OpcContext context, InstanceStateSnapshot snapshot)
        {
            ArgumentGuard.Argument(context, nameof(context), false);
            ArgumentGuard.Argument(snapshot, nameof(snapshot), false);

            if (snapshot.Handle is OpcEventNodeSnapshot item)
            {
                return item;
            }

            return new OpcEventNodeSnapshot(context, snapshot);
        }
    }
}
