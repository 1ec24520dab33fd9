using System.Diagnostics;

namespace Opc.DaldaNix
{
    public abstract partial class OpcDataTypeSystem
    {
        #region Private Static Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile OpcDynamicDataTypeSystem dynamicInstance;

        #endregion

        #region Internal Static Properties

        /// <summary>
        /// Gets the <see cref="OpcDataTypeSystem" /> of the dynamic types (created on first use).
        /// </summary>
        internal static OpcDataTypeSystem Dynamic =>
            dynamicInstance ?? (dynamicInstance = new OpcDynamicDataTypeSystem());

        /// <summary>
        /// Gets the data type of the fields of enumerations (Int32).
        /// </summary>
        internal static OpcDataTypeInfo EnumFieldType => OpcDataTypeDictionary.GetIntTypeInfo();

        /// <summary>
        /// Gets the data type that enumerations derive from (Enumeration).
        /// </summary>
        internal static OpcDataTypeInfo EnumType => OpcDataTypeSystem.Default.GetType(OpcDataTypes.Enumeration);

        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets the switch field of a union: the UInt32 field "SwitchField" that comes before the
        /// members and selects the one present (OPC UA Part 6, 5.2.7).
        /// </summary>
        internal OpcDataFieldInfo GetSwitchValueField(OpcDataTypeInfo declaringType)
        {
            var fieldType = this.GetType(typeof(uint)) ?? OpcDataTypeSystem.Default.GetType(typeof(uint));
            return new OpcDataFieldInfo(declaringType, declaringType, fieldType, "SwitchField");
        }

        #endregion
    }
}
