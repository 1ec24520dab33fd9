using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// A view to the <see cref="T:Opc.DaldaNix.Server.OpcAddressSpace" /> (a subset of the available nodes and references in the server address space)
    /// </summary>
    [DebuggerDisplay("ViewId = {ViewId}")]
    public class OpcViewDescription : IOpcContainer<ViewDescription>, IOpcContainer
    {
        private readonly ViewDescription content;
        /// <summary>
        /// Rejects null content, so every getter below can dereference content without a check.
        /// </summary>
        internal OpcViewDescription(ViewDescription content)
        {
            Guard.ThrowIfNullDeep(content, "content", false);
            this.content = content;
        }
        /// <summary>The default view</summary>
        public static OpcViewDescription Default = new OpcViewDescription(new ViewDescription());
        ViewDescription IOpcContainer<ViewDescription>.Content
        {
            get
            {
                return this.content;
            }
        }
        object IOpcContainer.Content
        {
            get
            {
                return this.content;
            }
        }
        /// <summary>
        /// Gets the time stamp of the view.
        /// </summary>
        public System.DateTime Timestamp
        {
            get
            {
                return this.content.Timestamp;
            }
        }
        /// <summary>Gets the <see cref="T:Opc.DaldaNix.OpcNodeId" /> for a view of the Server address space.</summary>
        /// <value>The viewId.</value>
        /// <remarks>
        /// A null NodeId combined with a zero ViewVersion indicates that the complete address space is being requested.
        /// </remarks>
        public OpcNodeId ViewId
        {
            get
            {
                // Passes the stack's ViewId through the explicit conversion operator. For the
                // default view this is whatever the empty ViewDescription holds.
                return (OpcNodeId)this.content.ViewId;
            }
        }
        /// <summary>Gets the version of the View of interest.</summary>
        /// <value>The version.</value>
        /// <remarks>
        /// Default is zero, indicating that the most recent version is to be used.
        /// </remarks>
        public uint ViewVersion
        {
            get
            {
                return this.content.ViewVersion;
            }
        }
    }
}
