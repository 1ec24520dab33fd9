// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.Ua.v104
{
    #region DataTypeDefinition Class
    public partial class DataTypeDefinition : Opc.Ua.DataTypeDefinition
    {
        public override ExpandedNodeId TypeId => new ExpandedNodeId(97u);
        public override ExpandedNodeId BinaryEncodingId => ExpandedNodeId.Null;
        public override ExpandedNodeId XmlEncodingId => ExpandedNodeId.Null;
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as DataTypeDefinition;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v);
        }
        public override object Clone()
        {
            var c = (DataTypeDefinition)base.Clone();
            return c;
        }
    }
    #endregion

    #region StructureField Class
    public partial class StructureField : IEncodeable, ICloneable
    {
        public string Name { get; set; }
        public LocalizedText Description { get; set; }
        public NodeId DataType { get; set; }
        public int ValueRank { get; set; }
        private UInt32Collection m_arrayDimensions = new UInt32Collection();
        public UInt32Collection ArrayDimensions { get => m_arrayDimensions; set => m_arrayDimensions = value ?? new UInt32Collection(); }
        public uint MaxStringLength { get; set; }
        public bool IsOptional { get; set; }
        public virtual ExpandedNodeId TypeId => new ExpandedNodeId(101u);
        public virtual ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(14844u);
        public virtual ExpandedNodeId XmlEncodingId => new ExpandedNodeId(14796u);
        /// <summary>
        /// Fields are written and read without the surrounding PushNamespace and PopNamespace calls
        /// for the OPC UA types namespace. The stack's generated encodeable types make those calls
        /// around Encode and Decode. StructureDefinition and EnumDefinition below behave the same
        /// way.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.WriteString("Name", Name);
            encoder.WriteLocalizedText("Description", Description);
            encoder.WriteNodeId("DataType", DataType);
            encoder.WriteInt32("ValueRank", ValueRank);
            encoder.WriteUInt32Array("ArrayDimensions", ArrayDimensions);
            encoder.WriteUInt32("MaxStringLength", MaxStringLength);
            encoder.WriteBoolean("IsOptional", IsOptional);
        }
        public virtual void Decode(IDecoder decoder)
        {
            Name = decoder.ReadString("Name");
            Description = decoder.ReadLocalizedText("Description");
            DataType = decoder.ReadNodeId("DataType");
            ValueRank = decoder.ReadInt32("ValueRank");
            ArrayDimensions = decoder.ReadUInt32Array("ArrayDimensions");
            MaxStringLength = decoder.ReadUInt32("MaxStringLength");
            IsOptional = decoder.ReadBoolean("IsOptional");
        }
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as StructureField;
            return ReferenceEquals(this, v) || v != null
                && ServicesCodec.Eq(Name, v.Name)
                && ServicesCodec.Eq(Description, v.Description)
                && ServicesCodec.Eq(DataType, v.DataType)
                && ServicesCodec.Eq(ValueRank, v.ValueRank)
                && ServicesCodec.Eq(ArrayDimensions, v.ArrayDimensions)
                && ServicesCodec.Eq(MaxStringLength, v.MaxStringLength)
                && ServicesCodec.Eq(IsOptional, v.IsOptional);
        }
        public virtual object Clone()
        {
            var c = (StructureField)MemberwiseClone();
            c.ArrayDimensions = (UInt32Collection)ServicesCodec.Copy(ArrayDimensions);
            return c;
        }
    }
    #endregion

    #region StructureDefinition Class
    public partial class StructureDefinition : DataTypeDefinition
    {
        public NodeId DefaultEncodingId { get; set; }
        public NodeId BaseDataType { get; set; }
        public StructureType StructureType { get; set; }
        private StructureFieldCollection m_fields = new StructureFieldCollection();
        public StructureFieldCollection Fields { get => m_fields; set => m_fields = value ?? new StructureFieldCollection(); }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(99u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(122u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(14797u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteNodeId("DefaultEncodingId", DefaultEncodingId);
            encoder.WriteNodeId("BaseDataType", BaseDataType);
            encoder.WriteEnumerated("StructureType", StructureType);
            encoder.WriteEncodeableArray("Fields", Fields.ToArray(), typeof(StructureField));
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            DefaultEncodingId = decoder.ReadNodeId("DefaultEncodingId");
            BaseDataType = decoder.ReadNodeId("BaseDataType");
            StructureType = (StructureType)decoder.ReadEnumerated("StructureType", typeof(StructureType));
            Fields = ServicesCodec.ToList<StructureFieldCollection, StructureField>(decoder.ReadEncodeableArray("Fields", typeof(StructureField)));
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as StructureDefinition;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(DefaultEncodingId, v.DefaultEncodingId)
                && ServicesCodec.Eq(BaseDataType, v.BaseDataType)
                && ServicesCodec.Eq(StructureType, v.StructureType)
                && ServicesCodec.Eq(Fields, v.Fields);
        }
        public override object Clone()
        {
            var c = (StructureDefinition)base.Clone();
            c.Fields = (StructureFieldCollection)ServicesCodec.Copy(Fields);
            return c;
        }
    }
    #endregion

    #region EnumDefinition Class
    public partial class EnumDefinition : DataTypeDefinition
    {
        private EnumFieldCollection m_fields = new EnumFieldCollection();
        public EnumFieldCollection Fields { get => m_fields; set => m_fields = value ?? new EnumFieldCollection(); }
        public override ExpandedNodeId TypeId => new ExpandedNodeId(100u);
        public override ExpandedNodeId BinaryEncodingId => new ExpandedNodeId(123u);
        public override ExpandedNodeId XmlEncodingId => new ExpandedNodeId(14798u);
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.WriteEncodeableArray("Fields", Fields.ToArray(), typeof(EnumField));
        }
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            Fields = ServicesCodec.ToList<EnumFieldCollection, EnumField>(decoder.ReadEncodeableArray("Fields", typeof(EnumField)));
        }
        public override bool IsEqual(IEncodeable encodeable)
        {
            var v = encodeable as EnumDefinition;
            return ReferenceEquals(this, v) || v != null
                && base.IsEqual(v)
                && ServicesCodec.Eq(Fields, v.Fields);
        }
        public override object Clone()
        {
            var c = (EnumDefinition)base.Clone();
            c.Fields = (EnumFieldCollection)ServicesCodec.Copy(Fields);
            return c;
        }
    }
    #endregion
}
