/*
 * Holds OpcEvent objects and converts between them and the stack's filter targets:
 * AddFromInstanceStates wraps each InstanceStateSnapshot in an event snapshot and event, and
 * ToFilterTargets unwraps those snapshots again.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Opc.DaldaNix
{
    public class OpcEventCollection : Collection<OpcEvent>
    {
        public OpcEventCollection()
        {
        }

        internal void AddFromInstanceStates(OpcContext context,
                        System.Collections.Generic.IEnumerable<Opc.Ua.IFilterTarget> targets)
        {
            // OfType drops targets that are not InstanceStateSnapshot, and GetOrCreate reuses a
            // snapshot already stored in the content's handle.
            var collection2 = from m in targets.OfType<Opc.Ua.InstanceStateSnapshot>()
                              select OpcEventNodeSnapshot.GetOrCreate(context, m);

            foreach (var item in collection2)
            {
                // FromSnapshot returns the event already tagged on the snapshot, otherwise a plain
                // OpcEvent.
                Add(OpcEvent.FromSnapshot(item));
            }
        }

        internal System.Collections.Generic.List<Opc.Ua.IFilterTarget> ToFilterTargets()
        {
            var list = new System.Collections.Generic.List<Opc.Ua.IFilterTarget>();
            foreach (var item in Items)
            {
                // Events backed by another data store, such as an OpcEventNodeView, are skipped,
                // so the list can be shorter than the collection.
                if (item.DataStore is OpcEventNodeSnapshot i)
                {
                    list.Add(ContainerExtensions.GetContent<Opc.Ua.InstanceStateSnapshot>(i));
                }
            }

            return list;
        }
    }
}
