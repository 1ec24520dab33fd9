// The entry of an enumeration field stands under another name in OpcDataTypes.GetFields.cs; the name points at
// the entry class of OpcDataTypes.
global using OpcDataTypeEntry = Opc.DaldaNix.OpcDataTypes.EnumEntry;
