using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    ///     Provides methods to enumerate the <see cref="OpcAttributeInfo" /> instances in the collection.
    /// </summary>
    internal class OpcAttributeInfoEnumerator : IEnumerator<OpcAttributeInfo>
    {
        /// <summary>
        /// Taken from node.InternalAttributes. Read appends to this list and Reset clears it.
        /// </summary>
        private List<OpcAttributeInfo> attributes;
        private Int32 index;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcAttributeInfoEnumerator" /> class.
        /// </summary>
        /// <param name="node">The owner node.</param>
        /// <param name="identifiers">The attribute identifiers.</param>
        public OpcAttributeInfoEnumerator(OpcNodeInfo node, IEnumerable<Int32> identifiers)
        {
            Assert.IsNotNull(node, nameof(node));
            Assert.IsNotNull(identifiers, nameof(identifiers));

            Node = node;
            Identifiers = identifiers;
            // -1 marks the state before the first item and before any read. MoveNext triggers the
            // read on that state.
            index = -1;

            attributes = node.InternalAttributes;
        }

        /// <summary>
        ///     Gets the current item of the collection.
        /// </summary>
        /// <value>
        ///     An <see cref="OpcAttributeInfo" /> that contains a node attribute information.
        /// </value>
        public OpcAttributeInfo Current
        {
            get
            {
                try
                {
                    // Reading Current before the first MoveNext or after the last item uses an
                    // index outside the list.
                    return attributes[index];
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        ///     Gets attribute identifiers included in the collection.
        /// </summary>
        /// <value>
        ///     An <see cref="IEnumerable{T}" /> that contains attribute identifiers included in the collection.
        /// </value>
        public IEnumerable<Int32> Identifiers { get; }

        /// <summary>
        ///     Gets the current item of the collection.
        /// </summary>
        /// <value>
        ///     An <see cref="OpcAttributeInfo" /> that contains a node attribute information.
        /// </value>
        object System.Collections.IEnumerator.Current => Current;

        /// <summary>
        ///     Gets the owner node of the attribute collection.
        /// </summary>
        /// <value>
        ///     An <see cref="OpcNodeInfo" /> that contains the owner node of the attribute collection.
        /// </value>
        public OpcNodeInfo Node { get; }

        /// <summary>
        ///     Releases all memory and resources used by the enumerator.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///    Advances the enumerator to the next item of the collection.
        /// </summary>
        /// <returns>
        ///     <see langword="true" /> if the enumerator was successfully advanced to the next item; or
        ///     <see langword="false" /> if the enumerator has passed the end of the collection).
        /// </returns>
        public Boolean MoveNext()
        {
            // The server read happens on the first MoveNext, and again after Reset.
            if (index == -1)
                Read();

            index++;
            // Example: with 3 attributes read, MoveNext returns true at indexes 0, 1 and 2 and
            // false at 3.
            return index < attributes.Count;
        }

        /// <summary>
        ///     Releases all resource used by the enumerator.
        /// </summary>
        public void Reset()
        {
            index = -1;
            attributes.Clear();
        }

        /// <summary>
        ///     Releases all memory and resources of the enumerator as necessary.
        /// </summary>
        /// <param name="disposing">
        ///     <see langword="true" /> if the method is called by another method, such as
        ///     <see cref="Dispose()" />; or <see langword="false" /> if the method is called by a finalizer.
        /// </param>
        protected virtual void Dispose(Boolean disposing)
        {
        }

        /// <summary>
        ///     Reads the node attributes from the server.
        /// </summary>
        private void Read()
        {
            var node = Node.NodeId;

            var attributes = new OpcReadNodeCollection();
            // One read node per identifier, in order, so values[i] answers attributes[i]. This
            // relies on ReadNodes returning results in request order.
            foreach (var identifier in Identifiers)
                attributes.Add(new OpcReadNode(node, (OpcAttribute)identifier));

            var values = Node.Context.Client.ReadNodes(attributes).ToArray();
            for (Int32 index = 0; index < values.Length; index++)
            {
                var value = values[index];
                // Attributes the node class does not have come back as BadAttributeInvalid and are
                // skipped, such as EventNotifier on a Variable node. Other bad statuses are kept
                // along with their status.
                if (value.Status.IsBad && value.Status.Code == OpcStatusCode.BadAttributeInvalid)
                    continue;
                
                // This local collection shadows the field, and this.attributes refers to the
                // field.
                var attributeId = attributes[index].Attribute;
                this.attributes.Add(new OpcAttributeInfo((Int32)attributeId, value));
            }
        }
    }
}
