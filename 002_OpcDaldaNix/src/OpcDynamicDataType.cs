/*
 * Describes a data type assembled at run time rather than taken from a .NET type. Its identity,
 * encodings and descriptive flags are stored as properties, and its members are produced once by a
 * callback that receives the new instance. The nested ArrayType derives array variants from an
 * element type. The interface members are implemented explicitly by forwarding to the typed public
 * methods. An instance created without a type id is marked unknown and always reports an empty
 * member list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix
{
    internal class OpcDynamicDataType : IOpcDataTypeInfo
    {
        #region Private Fields

        private readonly OpcDynamicDataTypeMember[] members;

        #endregion

        #region Constructors and Destructors

        public OpcDynamicDataType(IOpcDataTypeInfo baseType, OpcNodeId typeId, OpcName name, OpcEncoding[] encodings, OpcEncodingMask encodingMask, Func<OpcDynamicDataType, IEnumerable<OpcDynamicDataTypeMember>> createMembers)
            : this(baseType, typeId, name, encodings, encodingMask)
        {
            // The callback gets this instance so that members can refer back to their declaring
            // type, and its sequence is materialized into an array once. A null callback or a null
            // result leaves members null, which GetMembers treats as empty.
            members = createMembers?.Invoke(this)?.ToArray();
        }

        protected OpcDynamicDataType(IOpcDataTypeInfo baseType, OpcNodeId typeId, OpcName name, OpcEncoding[] encodings, OpcEncodingMask encodingMask)
        {
            // A null typeId marks the type unknown. The id is then built from the default
            // namespace and the name's Value, so name must not be null in that case.
            if (typeId == null)
                IsUnknown = true;

            BaseType = baseType;

            var ns = typeId?.Namespace ?? OpcNamespace.Default;

            Name = name;
            TypeId = typeId ?? ns.GetId(Name.Value);
            Encodings = encodings;
            EncodingMask = encodingMask;

            // Every instance starts out declaring both a description and a definition. The setter
            // can change this afterwards.
            Declarations = OpcDataTypeDeclarations.Description | OpcDataTypeDeclarations.Definition;
        }

        #endregion

        #region IOpcDataTypeInfo

        public IOpcDataTypeInfo BaseType { get; }

        public OpcDataTypeDeclarations Declarations { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The first configured encoding serves as the single encoding. An empty array yields null,
        /// while a null array makes FirstOrDefault throw.
        /// </summary>
        OpcEncoding IOpcDataTypeInfo.Encoding => Encodings.FirstOrDefault();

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

        IOpcDataTypeInfo IOpcDataTypeInfo.GetElementType() => GetElementType();

        IOpcDataFieldInfo IOpcDataTypeInfo.GetField(string name) => GetMember(name);

        IOpcDataFieldInfo[] IOpcDataTypeInfo.GetFields() => GetMembers();

        IOpcDataTypeInfo IOpcDataTypeInfo.MakeArrayType() => MakeArrayType();

        IOpcDataTypeInfo IOpcDataTypeInfo.MakeArrayType(int rank) => MakeArrayType(rank);

        #endregion

        #region Internal Properties

        internal OpcEnumType EnumType { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// A non-array type has no rank. ArrayType overrides this to return a real rank.
        /// </summary>
        public virtual int GetArrayRank()
            => throw new ArgumentException("The specified type is not an .NET array.");

        public virtual OpcDynamicDataType GetElementType() => null;

        public virtual OpcEnumType GetEnumType() => EnumType;

        /// <summary>
        /// Matching is ordinal and case-sensitive, and the first match wins. The result is null if
        /// no member matches or the type is unknown.
        /// </summary>
        public OpcDynamicDataTypeMember GetMember(string name)
            => GetMembers().Where(member => string.Equals(member.Name, name, StringComparison.Ordinal)).FirstOrDefault();

        public OpcDynamicDataTypeMember[] GetMembers()
        {
            if (IsUnknown)
                return Array.Empty<OpcDynamicDataTypeMember>();

            // A fresh copy is returned, so callers cannot reorder or replace entries in the stored
            // member array.
            return members?.ToArray() ?? Array.Empty<OpcDynamicDataTypeMember>();
        }

        /// <summary>
        /// Uses the rank-less ArrayType constructor, which stores rank 0 and names the type with
        /// rank 0.
        /// </summary>
        public OpcDynamicDataType MakeArrayType() => new ArrayType(this);

        public OpcDynamicDataType MakeArrayType(int rank) => new ArrayType(this, rank);

        public override string ToString() => Name.Value;

        #endregion

        #region ArrayType implementation

        /// <summary>
        /// Has no base type of its own. It reuses the element type's id, encodings and encoding
        /// mask, and its name comes from CreateArrayName with the stored rank.
        /// </summary>
        private class ArrayType : OpcDynamicDataType
        {
            #region Private Fields

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly OpcDynamicDataType elementType;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly int rank;

            #endregion

            #region Constructors and Destructors

            public ArrayType(OpcDynamicDataType elementType)
                : base(null, elementType?.TypeId, OpcDataTypeInfo.ArrayTypeInfo.CreateArrayName(elementType, 0), elementType?.Encodings, elementType?.EncodingMask)
            {
                Guard.NotNull(elementType, nameof(elementType));
                this.elementType = elementType;
                rank = 0;
            }

            public ArrayType(OpcDynamicDataType elementType, int rank)
                : base(null, elementType?.TypeId, OpcDataTypeInfo.ArrayTypeInfo.CreateArrayName(elementType, rank), elementType?.Encodings, elementType?.EncodingMask)
            {
                // Explicit ranks must lie between 1 and 32 inclusive.
                Guard.InRange(rank, nameof(rank), 1, 32);

                this.elementType = elementType;
                this.rank = rank;
            }

            #endregion

            #region Public Properties

            public override bool IsArray => true;

            public override bool IsSystemType
            {
                // Follows the element type, so an array of a system type counts as a system type.
                get => elementType.IsSystemType;
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Rank 0 is reported as 1. For example, MakeArrayType() and MakeArrayType(1) both
            /// report rank 1, although their names are created with rank 0 and rank 1.
            /// </summary>
            public override int GetArrayRank() => (rank == 0) ? 1 : rank;

            public override OpcDynamicDataType GetElementType() => elementType;

            #endregion
        }

        #endregion
    }
}
