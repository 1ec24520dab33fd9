using System;
using System.Runtime.CompilerServices;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a read-only store of the data of a node.
    /// </summary>
    public interface IOpcReadOnlyNodeDataStore
    {
        /// <summary>
        /// Gets the value of the child of the name specified.
        /// </summary>
        T Get<T>([CallerMemberName] string name = "");

        /// <summary>
        /// Gets the value of the child of the name specified.
        /// </summary>
        T Get<T>(OpcName name);

        /// <summary>
        /// Gets the attribute value of the child of the name specified.
        /// </summary>
        T Get<T>(OpcAttribute attribute, [CallerMemberName] string name = "");

        /// <summary>
        /// Gets the attribute value of the child of the name specified.
        /// </summary>
        T Get<T>(OpcAttribute attribute, OpcName name);

        /// <summary>
        /// Gets the attribute value of the node at the path specified.
        /// </summary>
        T Get<T>(OpcAttribute attribute, params OpcName[] pathElements);

        /// <summary>
        /// Gets the attribute value of the node at the path specified.
        /// </summary>
        T Get<T>(OpcAttribute attribute, OpcNamePath path);
    }
}
