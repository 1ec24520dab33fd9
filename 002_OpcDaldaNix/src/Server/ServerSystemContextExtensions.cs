using Opc.Ua;
using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Makes the contexts of the SDK from the system contexts of the stack.
    /// </summary>
    internal static class ServerSystemContextExtensions
    {
        #region Methods

        /// <summary>
        /// Gets the operation context of the system context, owned by the application.
        /// </summary>
        internal static OpcOperationContext ToOperationContext(this ServerSystemContext context, IOpcApplicationInstance owner)
        {
            return OpcOperationContext.GetOrCreate(context, owner);
        }

        /// <summary>
        /// Gets the context of the system context, owned by the application.
        /// </summary>
        internal static OpcContext ToOpcContext(this ISystemContext context, IOpcApplicationInstance owner = null)
        {
            return OpcContext.GetOrCreate(context, owner);
        }

        #endregion
    }
}
