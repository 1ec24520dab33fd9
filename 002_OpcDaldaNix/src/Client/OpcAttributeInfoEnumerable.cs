using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    ///     Provides access to a <see cref="OpcAttributeInfo" /> instances of a server node.
    /// </summary>
    internal class OpcAttributeInfoEnumerable : IEnumerable<OpcAttributeInfo>
    {
        /// <summary>
        /// Defaults to every attribute id in Attributes when only the node is given.
        /// </summary>
        private IEnumerable<Int32> identifiers;
        private OpcNodeInfo node;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcAttributeInfoEnumerable" /> class.
        /// </summary>
        /// <param name="node">The owner node.</param>
        public OpcAttributeInfoEnumerable(OpcNodeInfo node)
            : this(node, Attributes.GetIdentifiers().Cast<Int32>())
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcAttributeInfoEnumerable" /> class.
        /// </summary>
        /// <param name="node">The owner node.</param>
        /// <param name="identifiers">The attribute identifiers.</param>
        public OpcAttributeInfoEnumerable(OpcNodeInfo node, IEnumerable<Int32> identifiers)
        {
            // A null node or a null identifier list is rejected. An empty identifier list is
            // accepted.
            Assert.IsNotNull(node, nameof(node));
            Assert.IsNotNull(identifiers, nameof(identifiers));

            this.node = node;
            this.identifiers = identifiers;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcAttributeInfoEnumerable" /> class.
        /// </summary>
        /// <param name="node">The owner node.</param>
        /// <param name="identifiers">The attribute identifiers.</param>
        public OpcAttributeInfoEnumerable(OpcNodeInfo node, params Int32[] identifiers)
            : this(node, (IEnumerable<Int32>)identifiers)
        {
        }

        /// <summary>
        ///     Gets the attribute identifiers included in the collection.
        /// </summary>
        /// <value>
        ///     An <see cref="IEnumerable{T}" /> that contains attribute identifiers included in the collection.
        /// </value>
        public IEnumerable<Int32> Identifiers => identifiers;

        /// <summary>
        ///     Gets the owner node of the attribute collection.
        /// </summary>
        /// <value>
        ///     An <see cref="OpcNodeInfo" /> that contains the owner node of the attribute collection.
        /// </value>
        public OpcNodeInfo Node => node;

        /// <summary>
        ///     Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        ///     A <see cref="IEnumerator{T}" /> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<OpcAttributeInfo> GetEnumerator()
        {
            // Every call builds a new enumerator, which reads from the server on its first
            // MoveNext. Enumerating twice therefore reads twice.
            return new OpcAttributeInfoEnumerator(node, identifiers);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
