using System;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Provides the description about the currently used view.
    /// </summary>
    [DebuggerDisplay("ViewId = {ViewId}")]
    public class OpcViewDescription : IOpcContainer<ViewDescription>, IOpcContainer
    {
        private readonly ViewDescription _content;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcViewDescription" /> class.
        /// </summary>
        /// <param name="content">The <see cref="ViewDescription" /> of the container.</param>
        internal OpcViewDescription(ViewDescription content)
        {
            // Wrapped content is never null, so the property getters below can read it without
            // checks.
            ArgumentGuard.NotNull(content, "content", false);

            _content = content;
        }

        /// <summary>
        ///     Gets the default OPC UA view description.
        /// </summary>
        public static OpcViewDescription Default = new OpcViewDescription(new ViewDescription());

        /// <summary>
        /// Explicit interface implementations keep the wrapped stack object out of the public
        /// surface.
        /// </summary>
        ViewDescription IOpcContainer<ViewDescription>.Content
        {
            get { return _content; }
        }

        object IOpcContainer.Content
        {
            get { return _content; }
        }

        /// <summary>
        ///     Gets the OPC UA time stamp.
        /// </summary>
        public DateTime Timestamp
        {
            get { return _content.Timestamp; }
        }

        /// <summary>
        ///     Gets the view id.
        /// </summary>
        public OpcNodeId ViewId
        {
            // Converted from the stack's node id on each read.
            get { return (OpcNodeId)_content.ViewId; }
        }

        /// <summary>
        ///     Gets the view version.
        /// </summary>
        public uint ViewVersion
        {
            get { return _content.ViewVersion; }
        }
    }
}
