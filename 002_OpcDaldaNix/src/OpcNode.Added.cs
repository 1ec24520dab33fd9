namespace Opc.DaldaNix
{
    public partial class OpcNode
    {
        #region Methods

        /// <summary>
        /// Called before the node is added to the address space of its node manager.
        /// </summary>
        internal virtual void OnBeforeAdded(OpcNodeAddedEventArgs e)
        {
        }

        /// <summary>
        /// Called after the node is added to the address space of its node manager.
        /// </summary>
        internal virtual void OnAfterAdded(OpcNodeAddedEventArgs e)
        {
        }

        #endregion
    }
}
