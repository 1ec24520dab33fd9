/*
 * Exposes one field of a structure data type, described by an Opc.Ua.v104 StructureField, as field
 * metadata of its declaring type info. Length and switch are derived from that StructureField on
 * first use and cached once found. Values are read and written through the instance helpers of the
 * base class.
 */
using System;
using System.Diagnostics;
using Opc.Ua;
using OpcUa = Opc.Ua.v104;

namespace Opc.DaldaNix
{
    internal class OpcStructDataFieldInfo :
        OpcDataFieldInfo,
        IOpcContainer<OpcUa.StructureField>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcUa.StructureField content;

        /// <summary>
        /// -1 means no explicit switch value; any other value becomes an equality switch.
        /// </summary>
        private readonly Int32 switchValue;

        private OpcMemberLength memberLength;
        private OpcMemberSwitch memberSwitch;

        public OpcStructDataFieldInfo(
            OpcUa.StructureField content,
            OpcDataTypeInfo reflectedType,
            OpcDataTypeInfo declaringType,
            OpcDataTypeInfo fieldType,
            String name,
            Int32 switchValue
            ) : base(reflectedType, declaringType, fieldType, name)
        {
            OpcArgumentGuard.Check(content, nameof(content), false);

            this.content    = content;
            this.switchValue = switchValue;
        }


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        OpcUa.StructureField IOpcContainer<OpcUa.StructureField>.Content => content;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Object IOpcContainer.Content => content;

        public override string Documentation => content.Description.Text;

        /// <summary>
        /// Only a single-dimensional field gets a length, taken from its one declared dimension;
        /// otherwise the property stays null and is worked out again on every read.
        /// </summary>
        public override OpcMemberLength Length
        {
            get
            {
                if (memberLength == null)
                {
                    var dimensions = content.ArrayDimensions;

                    if (dimensions != null && dimensions.Count == 1)
                    {
                        memberLength = new OpcMemberLength((Int64)dimensions[0]);
                    }
                }

                return memberLength;
            }
        }

        public override OpcMemberSwitch Switch
        {
            get
            {
                if (memberSwitch == null)
                {
                    if (switchValue != -1)
                    {
                        memberSwitch = OpcMemberSwitch.Equals(switchValue);
                    }
                    else
                    {
                        // A non-optional field without an explicit switch value has no switch.
                        if (content.IsOptional)
                        {
                            // The switch index of an optional field is the count of optional
                            // fields declared before it, found by reference identity in the
                            // declaring definition. For fields A optional, B and C optional, with
                            // this being C, the index is 1.
                            if (ReflectedType is OpcDataTypeDefinitionInfo type &&
                                type.GetContent<OpcUa.DataTypeDefinition>() is OpcUa.StructureDefinition definition)
                            {
                                var n = 0;
                                var fields = definition.Fields;

                                for (var i = 0; i < fields.Count; i++)
                                {
                                    var field = fields[i];

                                    if ((object)field == content)
                                    {
                                        break;
                                    }

                                    if (field.IsOptional)
                                    {
                                        n++;
                                    }
                                }

                                memberSwitch = new OpcMemberSwitch(n);
                            }
                        }
                    }
                }

                return memberSwitch;
            }
        }

        /// <summary>
        /// After ValidateDimension checks the argument, a dimension beyond those declared, or a
        /// field with no declared dimensions, reports length 0.
        /// </summary>
        public override Int32 GetLength(Int32 dimension)
        {
            ValidateDimension(dimension);

            var dimensions = content.ArrayDimensions;

            if (dimensions == null ||
                dimension >= dimensions.Count)
            {
                return 0;
            }

            return ToLength(dimensions[dimension]);
        }

        public override object GetValue(object instance) => GetInstanceValue(this, instance);

        public override void SetValue(object instance, object value) => SetInstanceValue(this, instance, value);
    }
}
