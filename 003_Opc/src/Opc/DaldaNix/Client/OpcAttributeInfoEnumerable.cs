/*
 * Wraps a node and a set of attribute identifiers as an enumerable; each enumeration creates an
 * OpcAttributeInfoEnumerator, which reads those attributes through the node's client on its first
 * MoveNext and appends the results to the node's attribute list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    internal class OpcAttributeInfoEnumerable
        : IEnumerable<OpcAttributeInfo>
    {
        private readonly OpcNodeInfo node;
        private readonly IEnumerable<Int32> identifiers;

        /// <summary>
        /// Without identifiers, every identifier that Attributes.GetIdentifiers returns is
        /// requested.
        /// </summary>
        public OpcAttributeInfoEnumerable(OpcNodeInfo node)
            : this(node, Attributes.GetIdentifiers().Cast<Int32>())
        {
        }

        public OpcAttributeInfoEnumerable(OpcNodeInfo node, IEnumerable<Int32> identifiers)
        {
            Guard.ArgumentNotNull(node, nameof(node));
            Guard.ArgumentNotNull(identifiers, nameof(identifiers));

            this.node = node;
            // The sequence is stored as given, not copied, and is enumerated anew by each
            // enumerator's read.
            this.identifiers = identifiers;
        }

        public OpcAttributeInfoEnumerable(OpcNodeInfo node, params Int32[] identifiers)
            : this(node, (IEnumerable<Int32>)identifiers)
        {
        }

        public IEnumerable<Int32> Identifiers
            => identifiers;

        public OpcNodeInfo Node
            => node;

        /// <summary>
        /// The stored identifiers are passed on, and the enumerator reads only those attributes.
        /// </summary>
        public IEnumerator<OpcAttributeInfo> GetEnumerator()
            => new OpcAttributeInfoEnumerator(node, identifiers);

        IEnumerator IEnumerable.GetEnumerator()
            => GetEnumerator();
    }
}
