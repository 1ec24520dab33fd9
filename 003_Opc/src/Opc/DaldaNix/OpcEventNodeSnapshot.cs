using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a snapshot of an event node, that means it provides
    /// a copy of the relevant data of an node at the time the event
    /// has been raised.
    /// </summary>
    /// <remarks>
    /// Keep in mind that all attribute data for this node are taken from the
    /// owning event instance. That means that the snapshot itself provides no
    /// attribute values but that they are taken from the event instance when
    /// the <see cref="OpcEventNodeSnapshot"/> instance is passed to the corresponding
    /// method which gets the requested parameter information.
    /// </remarks>
    public class OpcEventNodeSnapshot : OpcInstanceNodeSnapshot
    {
        internal OpcEventNodeSnapshot(OpcContext context, InstanceStateSnapshot contents) : base(context, contents)
        {
        }

        /// <summary>Gets the identifier that specifies the type of the event.</summary>
        /// <value>The identifier that specifies the type of the event.</value>
        public OpcNodeId EventTypeId => (OpcNodeId)ContainerExtensions.GetContent<InstanceStateSnapshot>(this).TypeDefinitionId;

        internal static OpcEventNodeSnapshot GetOrCreate(OpcContext context, InstanceStateSnapshot content)
        {
            Guard.ThrowIfNullDeep(context, "context", false);
            Guard.ThrowIfNullDeep(content, "content", false);
            // A snapshot already attached to the stack object is reused, so one stack object maps
            // to one wrapper.
            if (content.Handle is OpcEventNodeSnapshot snapshot)
            {
                return snapshot;
            }
            return new OpcEventNodeSnapshot(context, content);
        }
    }
}
