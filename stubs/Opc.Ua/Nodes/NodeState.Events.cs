// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source):
// the reporting of events through a node and its notifiers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua
{
    public abstract partial class NodeState
    {
        /// <summary>Called when an event is reported by the node or reaches it from a notifier.</summary>
        public Action<ISystemContext, NodeState, IFilterTarget> OnReportEvent;

        /// <summary>Reports an event: to the handler, to the parent and to each node this one reports to.</summary>
        public virtual void ReportEvent(ISystemContext context, IFilterTarget e)
        {
            ReportEvent(context, e, new HashSet<NodeState>(ReferenceComparer.Instance));
        }

        private void ReportEvent(ISystemContext context, IFilterTarget e, HashSet<NodeState> visited)
        {
            if (!visited.Add(this))
            {
                return;
            }

            OnReportEvent?.Invoke(context, this, e);

            foreach (var notifier in m_notifiers.ToList())
            {
                if (notifier.IsInverse)
                {
                    notifier.Node.ReportEvent(context, e, visited);
                }
            }

            if (this is BaseInstanceState instance && instance.Parent != null)
            {
                instance.Parent.ReportEvent(context, e, visited);
            }
        }
    }

    public abstract partial class NodeState
    {
        /// <summary>
        /// Adds the events a condition refresh reports for the node: those of the nodes it is notified by and,
        /// when asked, of its children; then lets the node's owner change them.
        /// </summary>
        public virtual void ConditionRefresh(ISystemContext context, List<IFilterTarget> events, bool includeChildren)
        {
            ConditionRefresh(context, events, includeChildren, new HashSet<NodeState>(ReferenceComparer.Instance));
        }

        private void ConditionRefresh(ISystemContext context, List<IFilterTarget> events, bool includeChildren, HashSet<NodeState> visited)
        {
            if (!visited.Add(this))
            {
                return;
            }

            foreach (var notifier in m_notifiers.ToList())
            {
                if (!notifier.IsInverse)
                {
                    notifier.Node.RefreshFrom(context, events, visited);
                }
            }

            if (includeChildren)
            {
                var children = new List<BaseInstanceState>();
                GetChildren(context, children);

                foreach (var child in children)
                {
                    child.RefreshFrom(context, events, visited);
                }
            }

            if (!(this is ConditionState))
            {
                (Handle as INodeConditionRefreshProvider)?.Process(context, this, events);
            }
        }

        /// <summary>Refreshes a node reached from another: a condition adds itself, any other node what it reaches.</summary>
        private void RefreshFrom(ISystemContext context, List<IFilterTarget> events, HashSet<NodeState> visited)
        {
            if (this is ConditionState)
            {
                if (visited.Add(this))
                {
                    ConditionRefresh(context, events, false);
                }
            }
            else
            {
                ConditionRefresh(context, events, true, visited);
            }
        }
    }

    /// <summary>Changes the events a condition refresh reports for a node.</summary>
    public partial interface INodeConditionRefreshProvider
    {
        void Process(ISystemContext context, NodeState node, List<IFilterTarget> events);
    }
}
