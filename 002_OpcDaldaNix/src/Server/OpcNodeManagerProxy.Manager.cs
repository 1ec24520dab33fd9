using Opc.Ua;
using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// The members under which <see cref="OpcNodeManager"/> and <see cref="OpcContext"/> reach the internal manager.
    /// </summary>
    internal partial class OpcNodeManagerProxy
    {
        #region Internal Methods

        /// <summary>
        /// Gets the application instance that owns the manager.
        /// </summary>
        internal IOpcApplicationInstance GetApplication() => this.Owner;

        /// <summary>
        /// Gets the application instance that resolves the namespaces of the manager.
        /// </summary>
        internal IOpcApplicationInstance ProvideResolver() => this.Owner;

        /// <summary>
        /// Gets the server the manager is part of.
        /// </summary>
        internal IServerInternal GetServerInternal() => this.Server;

        /// <summary>
        /// Places the node in the namespace of the manager.
        /// </summary>
        internal void RegisterNode(IOpcNode node) => this.AssignNamespace(node);

        /// <summary>
        /// Reports the change of the property value to the monitored items whose semantics depend on it.
        /// </summary>
        internal void ReportPropertyChange(ISystemContext systemContext, PropertyState property, object oldValue, object newValue) =>
            this.CheckIfSemanticsHaveChanged(systemContext, property, oldValue, newValue);

        #endregion
    }
}
