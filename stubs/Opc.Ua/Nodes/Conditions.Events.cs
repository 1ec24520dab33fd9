// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source):
// the events a condition reports and refreshes.
using System.Collections.Generic;

namespace Opc.Ua
{
    public partial class ConditionState
    {
        partial void ReportSnapshot(ISystemContext context)
        {
            var snapshot = new InstanceStateSnapshot();
            snapshot.Initialize(context, this);
            ReportEvent(context, snapshot);
        }

        /// <summary>Adds this condition to a refresh when it is retained.</summary>
        public override void ConditionRefresh(ISystemContext context, List<IFilterTarget> events, bool includeChildren)
        {
            if (Retain?.Value == true)
            {
                var snapshot = new InstanceStateSnapshot();
                snapshot.Initialize(context, this);
                events.Add(snapshot);
            }

            (Handle as INodeConditionRefreshProvider)?.Process(context, this, events);
        }
    }
}
