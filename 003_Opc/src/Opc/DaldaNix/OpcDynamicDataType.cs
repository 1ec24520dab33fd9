/*
 * Describes a data type built at runtime rather than from a CLR type: its name, node id,
 * encodings, flags and member list. The public constructor first sets all identity fields and then
 * calls the member factory with the new instance, so members can refer back to their declaring
 * type. Array variants come from the nested ArrayType, which reuses the element's id and encodings
 * and has no members of its own. A type built without an id is marked unknown and reports no
 * members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix
{
    internal class OpcDynamicDataType : IOpcDataTypeInfo
    {
        /// <summary>
        /// Null when no factory was given or the factory returned null; GetMembers treats that as
        /// empty.
        /// </summary>
        private readonly OpcDynamicDataTypeMember[] members;

        public OpcDynamicDataType(
            IOpcDataTypeInfo baseType,
            OpcNodeId typeId,
            OpcName name,
            OpcEncoding[] encodings,
            OpcEncodingMask encodingMask,
            Func<OpcDynamicDataType, IEnumerable<OpcDynamicDataTypeMember>> createMembers)
            : this(
                baseType,
                typeId,
                name,
                encodings,
                encodingMask)
        {
            // Runs last so that the factory sees Name and TypeId already set on the object it
            // receives.
            this.members = createMembers?.Invoke(this)?.ToArray();
        }

        protected OpcDynamicDataType(
            IOpcDataTypeInfo baseType,
            OpcNodeId typeId,
            OpcName name,
            OpcEncoding[] encodings,
            OpcEncodingMask encodingMask)
        {
            // Unknown is decided from the id passed in, before a substitute id is made up below.
            this.IsUnknown = typeId == null;

            this.BaseType = baseType;

            OpcNamespace @namespace = typeId?.Namespace ?? OpcNamespace.Default;

            this.Name = name;
            // Without an id, one is derived from the name in the default namespace, so TypeId is
            // set on every instance even when IsUnknown is true.
            this.TypeId = typeId ?? @namespace.GetId(this.Name.Value);
            this.Encodings = encodings;
            this.EncodingMask = encodingMask;
            this.Declarations = OpcDataTypeDeclarations.Description | OpcDataTypeDeclarations.Definition;
        }

        public IOpcDataTypeInfo BaseType { get; }

        public OpcDataTypeDeclarations Declarations { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Picks a single encoding out of the Encodings array through OpcEncoding.Of.
        /// </summary>
        OpcEncoding IOpcDataTypeInfo.Encoding => OpcEncoding.Of(this.Encodings);

        public OpcEncodingMask EncodingMask { get; }

        public OpcEncoding[] Encodings { get; }

        public virtual bool IsArray => false;

        public bool IsEnum { get; set; }

        public bool IsOpaque { get; set; }

        public bool IsPrimitive { get; set; }

        public bool IsStruct { get; set; }

        public virtual bool IsSystemType { get; set; }

        public bool IsUnknown { get; }

        public bool IsUnion { get; set; }

        public OpcName Name { get; }

        public long? Size { get; set; }

        public long? SizeInBits { get; set; }

        public OpcNodeId TypeId { get; }

        public Type UnderlyingType { get; internal set; }

        internal OpcEnumType EnumType { get; set; }

        public virtual int GetArrayRank() => throw new ArgumentException("The current type is not an array.");

        public virtual OpcDynamicDataType GetElementType() => null;

        IOpcDataTypeInfo IOpcDataTypeInfo.GetElementType() => this.GetElementType();

        public virtual OpcEnumType GetEnumType() => this.EnumType;

        IOpcDataFieldInfo IOpcDataTypeInfo.GetField(string name) => this.GetMember(name);

        IOpcDataFieldInfo[] IOpcDataTypeInfo.GetFields() => this.GetMembers();

        /// <summary>
        /// Ordinal comparison makes the lookup case sensitive. It returns the first match or null,
        /// and always null for an unknown type.
        /// </summary>
        public OpcDynamicDataTypeMember GetMember(string name)
            => this.GetMembers().Where(member => string.Equals(member.Name, name, StringComparison.Ordinal)).FirstOrDefault();

        /// <summary>
        /// Returns a fresh copy on each call, so callers may change the array without affecting the
        /// type. Unknown types report no members even if the factory produced some.
        /// </summary>
        public OpcDynamicDataTypeMember[] GetMembers()
        {
            if (this.IsUnknown)
            {
                return Array.Empty<OpcDynamicDataTypeMember>();
            }

            // Reports no members when the type was built without members, as array types are.
            return this.members?.ToArray() ?? Array.Empty<OpcDynamicDataTypeMember>();
        }

        /// <summary>
        /// Without a rank, the result is a one-dimensional array type that reports rank 1.
        /// </summary>
        public OpcDynamicDataType MakeArrayType() => new ArrayType(this);

        IOpcDataTypeInfo IOpcDataTypeInfo.MakeArrayType() => this.MakeArrayType();

        public OpcDynamicDataType MakeArrayType(int rank) => new ArrayType(this, rank);

        IOpcDataTypeInfo IOpcDataTypeInfo.MakeArrayType(int rank) => this.MakeArrayType(rank);

        public override string ToString() => this.Name.Value;

        /// <summary>
        /// Arrays have no base type and are built without a member factory, so they report no
        /// members; IsArray is true and GetElementType returns the element.
        /// </summary>
        private class ArrayType : OpcDynamicDataType
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly OpcDynamicDataType elementType;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly int rank;

            /// <summary>
            /// Rank 0 marks the rankless form made by MakeArrayType(); GetArrayRank reports it as
            /// 1.
            /// </summary>
            public ArrayType(OpcDynamicDataType elementType)
                : base(
                      null,
                      elementType?.TypeId,
                      OpcDataTypeInfo.ArrayTypeInfo.GetName(elementType, 0),
                      elementType?.Encodings,
                      elementType?.EncodingMask)
            {
                OpcValidate.NotNull(elementType, nameof(elementType));

                this.elementType = elementType;
                this.rank = 0;
            }

            /// <summary>
            /// Explicit ranks must lie between 1 and 32; a rank outside that range makes
            /// OpcValidate.InRange throw.
            /// </summary>
            public ArrayType(OpcDynamicDataType elementType, int rank)
                : base(
                      null,
                      elementType?.TypeId,
                      OpcDataTypeInfo.ArrayTypeInfo.GetName(elementType, rank),
                      elementType?.Encodings,
                      elementType?.EncodingMask)
            {
                OpcValidate.InRange(rank, nameof(rank), 1, 32);

                this.elementType = elementType;
                this.rank = rank;
            }

            public override bool IsArray => true;

            /// <summary>
            /// Derived from the element on each read, so a value set through the inherited setter
            /// is not what an array type reports.
            /// </summary>
            public override bool IsSystemType => this.elementType.IsSystemType;

            /// <summary>
            /// Rank 0 and rank 1 both report 1 here: MakeArrayType() and MakeArrayType(1) both give
            /// 1, though their names come from GetName with different ranks.
            /// </summary>
            public override int GetArrayRank()
            {
                if (this.rank == 0)
                {
                    return 1;
                }

                return this.rank;
            }

            public override OpcDynamicDataType GetElementType() => this.elementType;
        }
    }
}
