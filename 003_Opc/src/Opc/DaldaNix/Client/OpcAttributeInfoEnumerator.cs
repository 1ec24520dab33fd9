using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Enumerator that reads the requested attributes of a node in one batch on the first MoveNext and
    /// appends the results to the node's own attribute list.
    /// </summary>
    internal class OpcAttributeInfoEnumerator
        : IEnumerator<OpcAttributeInfo>
    {
        private readonly OpcNodeInfo node;
        private readonly IEnumerable<Int32> identifiers;
        private List<OpcAttributeInfo> attributes;
        private Int32 index;

        public OpcAttributeInfoEnumerator(OpcNodeInfo node, IEnumerable<Int32> identifiers)
        {
            Guard.ArgumentNotNull(node, nameof(node));
            Guard.ArgumentNotNull(identifiers, nameof(identifiers));

            this.node = node;
            this.identifiers = identifiers;
            this.index = -1;
            // The list belongs to the node, so results added by Read and cleared by Reset change
            // the node's attributes too.
            this.attributes = node.InternalAttributes;
        }

        public OpcAttributeInfo Current
        {
            get
            {
                // Before the first move or past the end, the index is out of range, which is
                // reported as InvalidOperationException as IEnumerator requires.
                try { return this.attributes[this.index]; }
                catch (ArgumentOutOfRangeException) { throw new InvalidOperationException(); }
            }
        }

        Object IEnumerator.Current
            => Current;

        public OpcNodeInfo Node
            => this.node;

        public IEnumerable<Int32> Identifiers
            => this.identifiers;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public Boolean MoveNext()
        {
            // Read attributes on first move.
            if (this.index == -1)
                this.Read();

            // After Read the index goes from -1 to 0, so the first attribute is returned by this
            // same call.
            this.index++;
            return this.index < this.attributes.Count;
        }

        public void Reset()
        {
            this.index = -1;
            // Clearing lets the next MoveNext read again, since index is back at -1; without it
            // the list would hold duplicates.
            this.attributes.Clear();
        }

        protected virtual void Dispose(Boolean disposing)
        {
        }

        private void Read()
        {
            var nodeId = this.node.NodeId;
            var readNodes = new OpcReadNodeCollection();
            // Each given attribute is requested, so results line up one to one with readNodes by
            // position.
            foreach (Int32 attributeId in this.identifiers)
                readNodes.Add(new OpcReadNode(nodeId, (OpcAttribute)attributeId));

            var results = this.node.Context.Client.ReadNodes(readNodes).ToArray();

            for (Int32 i = 0; i < results.Length; i++)
            {
                var result = results[i];

                // Check whether we have an invalid attribute.
                if (result.Status.IsBad && result.Status.Code == OpcStatusCode.BadAttributeInvalid)
                    continue;

                // Create attribute.
                var attribute = (Int32)readNodes[i].Attribute;
                var attributeInfo = new OpcAttributeInfo(attribute, result);
                this.attributes.Add(attributeInfo);
            }
        }
    }
}
