using System.Collections.Generic;
using Opc.Ua;
using Opc.Ua.v104;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC data type as a map entry of an OPC data type dictionary.
    /// </summary>
    public abstract partial class OpcDataTypeInfo : IOpcType, IOpcDataTypeInfo
    {
        #region Methods-To-Be-Implemented
        /// <summary>
        /// Converts the structure type details of the current object to
        /// their OPC UA attribute representation.
        /// </summary>
        /// <returns>
        /// An enumeration of <see cref="StructureField"/> objects representing
        /// the OPC UA structure fields attribute for the current object.
        /// </returns>
        private protected IEnumerable<StructureField> EnumerateStructureFields()
        {
            var fields = GetFields();

            for (int i = 0; i < fields.Length; i++)
            {
                var field = fields[i];

                var fieldName = new StructureField();
                fieldName.Name = field.Name;
                fieldName.Description = new LocalizedText(field.Documentation);
                fieldName.DataType = NodeIdConverter.ToNodeId(field.FieldType.TypeId);
                fieldName.IsOptional = field.IsOptional;

                // A missing length maps to -1, meaning scalar; any other value, e.g. 4, becomes a
                // one-dimensional array with dimension 4.
                long? arrayDimension = field.Length?.Value ?? -1;

                if (arrayDimension == -1)
                {
                    fieldName.ValueRank = ValueRanks.Scalar;
                }
                else
                {
                    fieldName.ValueRank = ValueRanks.OneDimension;
                    // The cast assumes a non-negative length other than -1; a negative value would
                    // wrap to a large uint.
                    fieldName.ArrayDimensions.Add((uint)arrayDimension);
                }

                yield return fieldName;
            }
        }

        /// <summary>
        /// Retrieves the fields of the data type.
        /// </summary>
        /// <returns>
        /// An enumeration of <see cref="OpcDataFieldInfo"/> objects; by default
        /// an empty enumeration.
        /// </returns>
        protected virtual IEnumerable<OpcDataFieldInfo> EnumerateFieldsCore()
        {
            yield break;
        }
        #endregion
    }
}
