namespace Opc.DaldaNix
{
    /// <summary>
    /// Describes the analog item type (by the OPC UA specification).
    /// </summary>
    internal static class OpcAnalogItemType
    {
        #region Nested Types

        /// <summary>
        /// Provides the properties of the analog item type.
        /// </summary>
        internal static class TypeProperties
        {
            /// <summary>
            /// The engineering units property.
            /// </summary>
            internal static readonly TypeProperty EngineeringUnitsProperty = new TypeProperty(OpcBrowsePath.Reserved.EngineeringUnits);

            /// <summary>
            /// The engineering units range property.
            /// </summary>
            internal static readonly TypeProperty EURangeProperty = new TypeProperty(OpcBrowsePath.Reserved.EngineeringUnitsRange);

            /// <summary>
            /// The instrument range property.
            /// </summary>
            internal static readonly TypeProperty InstrumentRangeProperty = new TypeProperty(OpcBrowsePath.Reserved.InstrumentRange);
        }

        /// <summary>
        /// Describes a property of the analog item type.
        /// </summary>
        internal sealed class TypeProperty
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="TypeProperty" /> class.
            /// </summary>
            /// <param name="name">The browse name of the property.</param>
            internal TypeProperty(string name)
            {
                this.Name = name;
            }

            /// <summary>
            /// Gets the browse name of the property.
            /// </summary>
            internal string Name { get; }
        }

        #endregion
    }
}
