using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides an arguments object for resolving a <see cref="Type" /> of an encoding.
    /// </summary>
    public class OpcTypeResolveEventArgs
        : EventArgs
    {
        /// <summary>
        /// Null when the single-argument constructor was used; the type must then be resolved from
        /// TypeId alone.
        /// </summary>
        private readonly OpcEncoding? encoding;
        private Type? resolvedType;
        private readonly OpcNodeId typeId;

        /// <summary>
        /// Instantiates the class using a specified type identifier.
        /// </summary>
        /// <param name="typeId">The type identifier.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        ///     <paramref name="typeId" /> is <see langword="null" />.
        /// </para>
        /// </exception>
        public OpcTypeResolveEventArgs(OpcNodeId typeId)
        {
            // TypeId is checked on every construction path, so the property is never null.
            Guard.ThrowIfNullDeep(typeId, nameof(typeId), false);
            this.typeId = typeId;
        }

        /// <summary>
        /// Instantiates the class using a specified type identifier and encoding.
        /// </summary>
        /// <param name="typeId">The type identifier.</param>
        /// <param name="encoding">The encoding.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        ///     <paramref name="typeId" /> is <see langword="null" />.
        /// </para>
        /// -or-
        /// <para>
        ///     <paramref name="encoding" /> is <see langword="null" />.
        /// </para>
        /// </exception>
        public OpcTypeResolveEventArgs(OpcNodeId typeId, OpcEncoding encoding)
            : this(typeId)
        {
            // The encoding is checked only after TypeId, so a call with both null reports the type
            // id first.
            Guard.ThrowIfNullDeep(encoding, nameof(encoding), false);
            this.encoding = encoding;
        }

        /// <summary>
        /// Gets the encoding for the custom structure.
        /// </summary>
        /// <value>
        /// The encoding for the custom structure.
        /// </value>
        public OpcEncoding? Encoding
        {
            get { return this.encoding; }
        }

        /// <summary>
        /// Gets or sets the resolved target type.
        /// </summary>
        /// <value>
        /// The resolved target type.
        /// </value>
        public Type? ResolvedType
        {
            get { return this.resolvedType; }
            // Left null when no handler resolves the type; a handler sets this to supply the
            // target type.
            set { this.resolvedType = value; }
        }

        /// <summary>
        /// Gets the identifier representing the type.
        /// </summary>
        /// <value>
        /// The identifier representing the type.
        /// </value>
        public OpcNodeId TypeId
        {
            get { return this.typeId; }
        }
    }
}
