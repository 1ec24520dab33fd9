/*
 * Describes a structured OPC UA data type as a base type id, an optional own id, a name and an
 * ordered list of field definitions, and turns that description into a dynamic type info. The
 * static Define methods build an instance, and the With methods then adjust encodings on that same
 * instance. CreateTypeInfo is called later with a context and the final type id. It hands member
 * creation to CreateMembers as a deferred factory, and that method resolves each field's type in
 * the same context, so every referenced field type must be known there once members are requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcStruct : IOpcDataTypeBuilder
    {
        /// <summary>
        /// Stored as the sequence passed in; CreateMembers, GetNames and GetFields each enumerate
        /// it again.
        /// </summary>
        private readonly IEnumerable<OpcStructField> fields;

        /// <summary>
        /// The id is not guarded because the overloads without an id pass OpcNodeId.Null; base id,
        /// name and field list go through the guard.
        /// </summary>
        private OpcStruct(
            OpcNodeId baseId,
            OpcNodeId id,
            OpcName name,
            IEnumerable<OpcStructField> fields)
        {
            OpcArgumentGuard.Check(baseId, nameof(baseId), false);
            OpcArgumentGuard.Check(name, nameof(name), false);
            OpcArgumentGuard.Check(fields, nameof(fields), true);

            BaseId = baseId;
            Id = id;
            Name = name;
            this.fields = fields;
        }

        public OpcNodeId BaseId { get; }

        public OpcEncodingMask EncodingMask { get; private set; }

        public OpcEncoding[] Encodings { get; private set; }

        public OpcNodeId Id { get; }

        public OpcName Name { get; }

        /// <summary>
        /// Sub type overloads take an explicit base type id; those without an id leave Id as
        /// OpcNodeId.Null.
        /// </summary>
        public static OpcStruct DefineSubType(
            OpcNodeId baseId,
            OpcName name,
            params OpcStructField[] fields) => new OpcStruct(
                baseId,
                OpcNodeId.Null,
                name,
                fields);

        public static OpcStruct DefineSubType(
            OpcNodeId baseId,
            OpcName name,
            IEnumerable<OpcStructField> fields) => new OpcStruct(
                baseId,
                OpcNodeId.Null,
                name,
                fields);

        public static OpcStruct DefineSubType(
            OpcNodeId baseId,
            OpcNodeId id,
            OpcName name,
            params OpcStructField[] fields) => new OpcStruct(
                baseId,
                id,
                name,
                fields);

        public static OpcStruct DefineSubType(
            OpcNodeId baseId,
            OpcNodeId id,
            OpcName name,
            IEnumerable<OpcStructField> fields) => new OpcStruct(
                baseId,
                id,
                name,
                fields);

        /// <summary>
        /// Top-level overloads always use the standard Structure data type as their base.
        /// </summary>
        public static OpcStruct DefineType(
            OpcName name,
            params OpcStructField[] fields) => new OpcStruct(
                (OpcNodeId)DataTypeIds.Structure,
                OpcNodeId.Null,
                name,
                fields);

        public static OpcStruct DefineType(
            OpcName name,
            IEnumerable<OpcStructField> fields) => new OpcStruct(
                (OpcNodeId)DataTypeIds.Structure,
                OpcNodeId.Null,
                name,
                fields);

        public static OpcStruct DefineType(
            OpcNodeId id,
            OpcName name,
            params OpcStructField[] fields) => new OpcStruct(
                (OpcNodeId)DataTypeIds.Structure,
                id,
                name,
                fields);

        public static OpcStruct DefineType(
            OpcNodeId id,
            OpcName name,
            IEnumerable<OpcStructField> fields) => new OpcStruct(
                (OpcNodeId)DataTypeIds.Structure,
                id,
                name,
                fields);

        /// <summary>
        /// Builds the runtime type for the given typeId; the Id property is not read here, so the
        /// caller supplies the final id.
        /// </summary>
        public IOpcDataTypeInfo CreateTypeInfo(
            OpcContext context,
            OpcNodeId typeId)
        {
            OpcArgumentGuard.Check(context, nameof(context), false);
            OpcArgumentGuard.Check(typeId, nameof(typeId), false);

            OpcDataTypeInfo baseType = null;

            // A struct directly under Structure gets the ExtensionObject type of the default type
            // system as its base; any other base is looked up in the context.
            if (BaseId == (OpcNodeId)DataTypeIds.Structure)
            {
                baseType = OpcDataTypeSystem.Default.GetType(typeof(ExtensionObject));
            }
            else
            {
                baseType = context.GetDataType(BaseId);
            }

            var encodings = Encodings;

            // Without explicit encodings, all encodings for typeId are used, so an empty
            // WithEncodings call behaves as if it had never been called.
            if (encodings == null || encodings.Length == 0)
            {
                encodings = OpcEncoding.All(typeId);
            }

            var encodingMask = EncodingMask ?? OpcEncodingMask.DefaultAuto;

            var name = Name;
            // The name is moved into the type id's namespace: a name in index 0 with a typeId in
            // namespace 2 is rebuilt as the same text in namespace 2. Without a typeId, the
            // default namespace is used.
            var nameSpace = typeId?.Namespace ?? OpcNamespace.Default;

            if (name.NamespaceIndex != nameSpace.Index)
            {
                name = nameSpace.GetName(name.Value);
            }

            // The member factory is handed over rather than run now, so fields are resolved only
            // when the dynamic type asks for them; this lets a field refer to the type being
            // built.
            return new OpcDynamicDataType(
                baseType,
                typeId,
                name,
                encodings,
                encodingMask,
                type => CreateMembers(context, type))
            {
                IsStruct = true,
                UnderlyingType = typeof(OpcDataObject)
            };
        }

        private IEnumerable<OpcDynamicDataTypeMember> CreateMembers(
            OpcContext context,
            OpcDynamicDataType type)
        {
            foreach (var field in this.fields)
            {
                // Encoding fields carry no type id and are always typed as Bit.
                var fieldType = field.IsEncodingField
                    ? context.GetDataType(typeof(Bit))
                    : context.GetDataType(field.FieldTypeId);

                var memberType = fieldType as IOpcDataTypeInfo;

                // A field whose type is the struct itself cannot be found in the context yet, so
                // it is bound to the type under construction.
                if (memberType == null && field.FieldTypeId == type.TypeId)
                {
                    memberType = type;
                }

                // Array and non-array fields alike are checked for an unknown type here.
                if (memberType == null)
                {
                    throw new InvalidOperationException(
                        $"Field type {field.FieldTypeId} is unknown. A structure cannot " +
                        $"contain a field of an unknown type. Check that the data type system " +
                        $"that was used to create the type {field.Name} from {Name} is the same " +
                        $"as the one used for creating the type {Name}.");
                }

                if (field.IsArray)
                {
                    var rank = field.ArrayRank;

                    // Rank 1 uses the parameterless MakeArrayType form; higher ranks pass the rank
                    // explicitly.
                    if (rank == 1)
                    {
                        memberType = memberType.MakeArrayType();
                    }
                    else
                    {
                        memberType = memberType.MakeArrayType(rank);
                    }
                }

                // The new type serves as both declaring and reflected type; description, optional
                // flag, length and switch are copied from the field definition.
                yield return new OpcDynamicDataTypeMember(
                    type,
                    type,
                    memberType,
                    field.Name)
                {
                    Description = field.Description,
                    IsOptional = field.IsOptional,
                    Length = field.Length,
                    Switch = field.Switch
                };
            }
        }

        /// <summary>
        /// Mutates this instance and returns it for chaining; CreateTypeInfo reads the mask when it
        /// runs, so only later calls see the change.
        /// </summary>
        public OpcStruct WithEncodingMask(OpcEncodingMask encodingMask)
        {
            OpcArgumentGuard.Check(encodingMask, nameof(encodingMask), false);

            EncodingMask = encodingMask;

            return this;
        }

        /// <summary>
        /// Replaces the encoding list; an empty array falls back to all encodings of the type id in
        /// CreateTypeInfo.
        /// </summary>
        public OpcStruct WithEncodings(params OpcEncoding[] encodings)
        {
            OpcArgumentGuard.Check(encodings, nameof(encodings), true);

            Encodings = encodings;

            return this;
        }

        /// <summary>
        /// Names come back in field order, one per field, duplicates included.
        /// </summary>
        public string[] GetNames() => fields.Select(field => field.Name).ToArray();

        public OpcStructField[] GetFields() => fields.ToArray();
    }
}
