/*
 * Holds the settings of a browse operation: view, attributes, degree, options and reference type
 * ids. They are copied from an OpcBrowseNode when the context is created, together with a version
 * number set through SetVersion. AddressSpaceExpired is raised each time Update runs, after the
 * base update has finished. Handlers are added and removed with a lock-free compare-and-swap loop.
 */
namespace Opc.DaldaNix.Client
{
    using System;
    using System.Threading;

    public class OpcBrowseNodeContext : OpcNodeAccessContext
    {
        #region Private Fields
        private EventHandler m_addressSpaceExpired;
        private readonly OpcAttributes m_attributes;
        private readonly OpcBrowseNodeDegree m_degree;
        private readonly OpcBrowseOptions m_options;
        private readonly OpcReadOnlyNodeIdCollection m_referenceTypeIds;
        private readonly OpcViewDescription m_view;
        private uint m_version;
        #endregion

        #region Constructors
        /// <summary>
        /// Each setting is read from the node once, here. The context keeps the values it got and
        /// does not read the node again.
        /// </summary>
        internal OpcBrowseNodeContext(OpcClient client, OpcBrowseNode node) : base(client, node.NodeId)
        {
            m_view = node.View;
            m_attributes = node.Attributes;
            m_degree = node.Degree;
            m_options = node.Options;
            m_referenceTypeIds = node.ReferenceTypeIds;
        }
        #endregion

        #region Events
        public event EventHandler AddressSpaceExpired
        {
            add
            {
                // Reads the current handler list and builds a new combined delegate from it. The
                // new list is swapped in only if the field still holds the list that was read. If
                // another thread changed the field in between, CompareExchange returns the newer
                // list and the loop retries with it.
                var p1 = m_addressSpaceExpired;
                EventHandler p2;
                do
                {
                    p2 = p1;
                    EventHandler p3 = (EventHandler)Delegate.Combine(p2, value);
                    p1 = Interlocked.CompareExchange(ref m_addressSpaceExpired, p3, p2);
                }
                while ((object)p1 != p2);
            }
            remove
            {
                // Same retry loop as add. Delegate.Remove drops the last matching occurrence of
                // value and returns the list unchanged when value was never added.
                var p1 = m_addressSpaceExpired;
                EventHandler p2;
                do
                {
                    p2 = p1;
                    EventHandler p3 = (EventHandler)Delegate.Remove(p2, value);
                    p1 = Interlocked.CompareExchange(ref m_addressSpaceExpired, p3, p2);
                }
                while ((object)p1 != p2);
            }
        }
        #endregion

        #region Public Properties
        public OpcAttributes Attributes => m_attributes;
        public OpcBrowseNodeDegree Degree => m_degree;
        public OpcBrowseOptions Options => m_options;
        public OpcReadOnlyNodeIdCollection ReferenceTypeIds => m_referenceTypeIds;
        public OpcViewDescription View => m_view;
        #endregion

        #region Internal Methods
        /// <summary>
        /// Returns the version last stored by SetVersion, or zero if SetVersion was never called,
        /// without changing it.
        /// </summary>
        internal uint RefreshNode() => m_version;

        internal void SetVersion(uint version) =>
            m_version = version;
        #endregion

        #region Protected Methods
        /// <summary>
        /// The null-conditional call reads the handler field once. A handler removed on another
        /// thread between the check and the call therefore cannot cause a null reference.
        /// </summary>
        protected virtual void OnAddressSpaceExpired(EventArgs e) =>
            m_addressSpaceExpired?.Invoke(this, e);
        /// <summary>
        /// Sealed, so derived classes cannot override it and drop the event. base.Update runs
        /// first, so handlers run only after the base work is done.
        /// </summary>
        protected sealed override void Update()
        {
            base.Update();
            this.OnAddressSpaceExpired(EventArgs.Empty);
        }
        #endregion
    }
}
