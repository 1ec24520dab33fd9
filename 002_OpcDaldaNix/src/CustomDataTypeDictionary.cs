/*
 * Lists a dictionary's data types lazily: first everything GetKnownDataTypes returns for the given
 * type system, then one converted entry for each item of the schema.
 */
using System.Collections.Generic;
using Opc.Ua.Schema.Binary;
using Opc.DaldaNix;

internal partial class CustomDataTypeDictionary : OpcDataTypeDictionary, IOpcContainer<TypeDictionary>, IOpcContainer
{
    #region Methods
    private IEnumerable<OpcDataTypeInfo> GetDataTypes(OpcDataTypeSystem typeSystem)
    {
        foreach (var dataType in this.GetKnownDataTypes(typeSystem))
        {
            yield return dataType;
        }

        // A schema without an Items array adds nothing beyond the known types, and null entries
        // inside the array are skipped instead of being converted.
        if (_schema.Items != null)
        {
            for (int ii = 0; ii < _schema.Items.Length; ii++)
            {
                var definition = _schema.Items[ii];
                if (definition == null) continue;

                yield return this.ConvertToClient(definition);
            }
        }
    }
    #endregion
}
