using System;
using System.Collections.Generic;
using Opc.DaldaNix.Server;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents an operation type used by an <see cref="OpcNamespace"/> and
    /// can be used as a key in a <see cref="Dictionary{TKey, TValue}"/>.
    /// </summary>
    public abstract class OpcOperationType
    {
        /// <summary>
        /// Gets the key to represent the operation type,
        /// in the <see cref="OpcNamespace.Operations"/> collection.
        /// </summary>
        /// 
        /// <value>
        /// A value that represents the key an operation is stored with
        /// in the <see cref="OpcNamespace.Operations"/> collection.
        /// </value>
        public abstract Object Key { get; }
    }
}
