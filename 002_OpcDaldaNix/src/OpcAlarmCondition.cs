/*
 * Gives a read-only view of an alarm condition whose values come from the node data store handed
 * to the constructor. Each property reads one condition particle, or a particle path, from that
 * store on every access.
 */
using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcAlarmCondition
        : OpcAcknowledgeableCondition
    {
        [DataStoreConstructor]
        public OpcAlarmCondition(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore)
        { }

        public bool IsActive {
            // Reads the Value attribute at the ActiveState then Id particle path as a Boolean.
            get { return this.DataStore.Get<Boolean>(OpcAttribute.Value, Condition.Particle.ActiveState, Condition.Particle.Id); }
        }

        public bool IsSuppressed {
            // Uses the same path form as IsActive, but under SuppressedState.
            get { return this.DataStore.Get<Boolean>(OpcAttribute.Value, Condition.Particle.SuppressedState, Condition.Particle.Id); }
        }

        public bool IsSuppressedOrShelved {
            get { return this.DataStore.Get<Boolean>(Condition.Particle.SuppressedOrShelved); }
        }

        public OpcNodeId InputNodeId {
            get { return this.DataStore.Get<OpcNodeId>(Condition.Particle.InputNode); }
        }

        public double MaxTimeShelved {
            get { return this.DataStore.Get<Double>(Condition.Particle.MaxTimeShelved); }
        }
    }
}
