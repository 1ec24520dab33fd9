using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Represents a custom structured data type in an <see cref="OpcDataTypeDictionary" />.
    /// </summary>
    public abstract class OpcDataTypeInfo : IOpcType, IOpcDataTypeInfo
    {
        #region Public Properties

        /// <summary>
        ///     Retrieves the fields of this structured data type.
        /// </summary>
        /// <returns>
        ///     The sequence of <see cref="OpcDataFieldInfo" /> instances within this <see cref="OpcDataTypeInfo" />
        ///     sorted by the position of each field in this structured data type.
        /// </returns>
        protected IEnumerable<OpcDataFieldInfo> GetFields()
        {
            // Yields nothing as it stands, so the field sequence is empty.
            yield break;
        }

        #endregion
    }
}
