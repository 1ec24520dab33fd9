/*
 * Event data for resolving a CLR type from an OPC type id, optionally for a given encoding; a
 * handler answers by setting ResolvedType.
 */
using System;

namespace Opc.DaldaNix
{
    public class OpcTypeResolveEventArgs : EventArgs
    {
        private readonly OpcEncoding encoding;
        /// <summary>
        /// Starts null and stays null when no handler assigns it.
        /// </summary>
        private Type resolvedType;
        private readonly OpcNodeId typeId;

        public OpcTypeResolveEventArgs(OpcNodeId typeId)
        {
            ArgumentValidator.AssertArgument(typeId, nameof(typeId));

            this.typeId = typeId;
        }

        /// <summary>
        /// Encoding stays null when the single-argument constructor is used.
        /// </summary>
        public OpcTypeResolveEventArgs(OpcNodeId typeId, OpcEncoding encoding)
            : this(typeId)
        {
            ArgumentValidator.AssertArgument(encoding, nameof(encoding));

            this.encoding = encoding;
        }

        public OpcEncoding Encoding => this.encoding;

        public Type ResolvedType
        {
            get
            {
                return this.resolvedType;
            }
            set
            {
                this.resolvedType = value;
            }
        }

        public OpcNodeId TypeId => this.typeId;
    }
}
