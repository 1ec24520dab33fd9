namespace Opc.DaldaNix.Server
{
    public abstract partial class OpcNodeManager
    {
        #region Private Fields

        // Set through SetNodeCollection / SetNotifierNodeCollection; Nodes builds the node
        // collection lazily while it is null.
        private OpcReadOnlyNodeCollection nodeCollection;
        private OpcReadOnlyNodeCollection notifierNodeCollection;

        #endregion
    }
}
