using System.Collections.Generic;
using Opc.DaldaNix;

internal partial class FieldedDataTypeInfo : OpcDataTypeInfo
{
	/// <summary>
	/// Retrieves the declared fields followed by a field info for each data field.
	/// </summary>
	/// 
	internal IEnumerable<OpcDataFieldInfo> GetAllFields()
	{
		// Declared fields always come first, ahead of the data fields.
		foreach (var fieldInfo in this.GetDeclaredFields())
		{
			yield return fieldInfo;
		}

		var dataFields = this.dataTypeInfo.GetFieldInfos();

		for (var index = 0; index < dataFields.Length; index++)
		{
			var dataField = dataFields[index];

			// Null entries in the field info array are skipped, so the output may be shorter than
			// the array.
			if (dataField != null)
				yield return this.CreateFieldInfo(dataField);
		}
	}
}
