/*
 * Converts between OPC UA filter targets and OpcEvent objects: AddFromTargets wraps each instance
 * snapshot in an event node snapshot and an event, and GetFilterTargets reverses this for events
 * backed by such a snapshot.
 */
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of event data.
    /// </summary>
    public class OpcEventCollection
        : System.Collections.ObjectModel.Collection<OpcEvent>
    {
        /// <summary>
        /// Constructs a new instance of the <see cref="OpcEventCollection"/> class.
        /// </summary>
        public OpcEventCollection()
        {
        }

        internal void AddFromTargets(
            OpcContext context,
            IEnumerable<IFilterTarget> source)
        {
            // Targets that are not InstanceStateSnapshot are skipped without notice.
            foreach (var instance in source.OfType<InstanceStateSnapshot>())
            {
                // OpcEvent.FromSnapshot reuses an event already held in the snapshot's Tag,
                // otherwise it builds a base OpcEvent.
                Add(OpcEvent
                    .FromSnapshot(OpcEventNodeSnapshot
                        .FromSnapshot(
                            context,
                            instance)));
            }
        }

        internal List<IFilterTarget> GetFilterTargets()
        {
            var result = new List<IFilterTarget>();

            foreach (OpcEvent @event in Items)
            {
                // Events backed by another data store add nothing, so the result can be shorter
                // than Count.
                if (@event.DataStore is OpcEventNodeSnapshot eventDataStore)
                {
                    result.Add(OpcContainerExtensions.ContentOrDefault<InstanceStateSnapshot>(eventDataStore));
                }
            }

            return result;
        }
    }
}
