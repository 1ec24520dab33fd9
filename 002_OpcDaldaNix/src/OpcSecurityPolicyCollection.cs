/*
 * Presents a list of ServerSecurityPolicy objects as a mutable IList of OpcSecurityPolicy
 * wrappers. A collection made with the public constructor owns its own list. A collection bound to
 * a server reads and edits the SecurityPolicies list in the server configuration, looking it up on
 * each access. Items are stored unwrapped, and the indexer and the enumerator create a new wrapper
 * on each read. Lookups therefore compare the wrapped stack objects by reference, not the
 * wrappers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;
using Opc.DaldaNix.Server;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Count = {Count}")]
    public class OpcSecurityPolicyCollection : IList<OpcSecurityPolicy>
    {

        /// <summary>
        /// Non-null only for a standalone collection; when it is null, server supplies the list.
        /// </summary>
        private readonly ServerSecurityPolicyCollection localSecurityPolicies;
        private readonly OpcServerBase server;

        public OpcSecurityPolicyCollection()
        {
            localSecurityPolicies = new ServerSecurityPolicyCollection();
        }

        internal OpcSecurityPolicyCollection(OpcServerBase server)
        {
            ArgumentValidator.ValidateArgument(server, nameof(server), false);

            this.server = server;
        }

        public int Count
        { 
            get => SecurityPolicies.Count;
        }

        public bool IsReadOnly => false;

        private ServerSecurityPolicyCollection SecurityPolicies
        {
            // The server configuration is looked up on every access, so a replaced configuration
            // or policy list takes effect immediately.
            get => localSecurityPolicies ?? server.Configuration.ServerConfiguration.SecurityPolicies;
        }

        public OpcSecurityPolicy this[int index]
        {
            // Each read wraps the same stored object in a new wrapper, so two reads give distinct
            // wrappers, but IndexOf finds either of them.
            get => new OpcSecurityPolicy(SecurityPolicies[index]);
            set => SecurityPolicies[index] = ContainerUnwrapper.Unwrap<ServerSecurityPolicy>(value);
        }

        public void Add(OpcSecurityPolicy item)
        {
            ArgumentValidator.ValidateArgument(item, nameof(item), false);

            SecurityPolicies.Add(((IOpcContainer<ServerSecurityPolicy>)item).Content);
        }

        public void Clear()
        {
            SecurityPolicies.Clear();
        }

        public bool Contains(OpcSecurityPolicy item)
        {
            ArgumentValidator.ValidateArgument(item, nameof(item), false);

            return IndexOf(item) != -1;
        }

        public void CopyTo(OpcSecurityPolicy[] array, int arrayIndex)
        {
            ArgumentValidator.ValidateArgument(array, nameof(array), false);
            // arrayIndex must be a valid index into array.
            ArgumentValidator.ValidateArgumentRange(arrayIndex, nameof(arrayIndex), 0, array.Length - 1);

            // Copies only as many items as fit. For example, 5 policies copied into a 4-slot array
            // at index 2 copy 2 items, and the rest are skipped without error.
            var minLength = Math.Min(array.Length - arrayIndex, SecurityPolicies.Count);
            for (int i = 0; i < minLength; i++) {
                array[arrayIndex + i] = this[i];
            }
        }

        public IEnumerator<OpcSecurityPolicy> GetEnumerator()
        {
            return new OpcDataEnumerator<OpcSecurityPolicy>(this);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public int IndexOf(OpcSecurityPolicy item)
        {
            ArgumentValidator.ValidateArgument(item, nameof(item), false);

            // Matching compares the wrapped stack object by reference, so a separately built
            // policy with the same mode and URI is not found.
            for (int i = 0; i < SecurityPolicies.Count; i++) {
                if (ReferenceEquals(SecurityPolicies[i], ((IOpcContainer<ServerSecurityPolicy>)item).Content)) {
                    return i;
                }
            }

            return -1;
        }

        public void Insert(int index, OpcSecurityPolicy item)
        {
            ArgumentValidator.ValidateArgument(item, nameof(item), false);

            // Range checks on index are left to the underlying stack list.
            SecurityPolicies.Insert(index, ((IOpcContainer<ServerSecurityPolicy>)item).Content);
        }

        public bool Remove(OpcSecurityPolicy item)
        {
            ArgumentValidator.ValidateArgument(item, nameof(item), false);

            // Only the first matching entry is removed, so if the same object was added twice, one
            // copy remains.
            var index = IndexOf(item);
            if (index == -1) {
                return false;
            }

            SecurityPolicies.RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            SecurityPolicies.RemoveAt(index);
        }
    }
}
