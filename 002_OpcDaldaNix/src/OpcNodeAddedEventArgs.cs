using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the references of a node that is added to the address space.
    /// </summary>
    internal sealed class OpcNodeAddedEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAddedEventArgs"/> class.
        /// </summary>
        /// <param name="references">The references of the node to the nodes of other managers.</param>
        public OpcNodeAddedEventArgs(OpcNodeReferenceCollection references)
        {
            this.References = references;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the references of the node to the nodes of other managers.
        /// </summary>
        public OpcNodeReferenceCollection References { get; }

        #endregion
    }
}
