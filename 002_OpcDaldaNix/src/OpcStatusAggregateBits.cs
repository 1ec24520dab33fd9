using System;


namespace Opc.DaldaNix
{
	/// <summary>
	/// Contains the enumerate values that specify the different aggregate bits
	/// for an OPC item variable status.
	/// </summary>
	[Flags]
	public enum OpcStatusAggregateBits
	{
		/// <summary>
		/// The data was retrieved from a source other than being raw or calculated
		/// from other data.
		/// </summary>
		Raw = 0x0,

		/// <summary>
		/// The value was calculated.
		/// </summary>
		Calculated = 0x1,

		/// <summary>
		/// The value was interpolated from the data found in the requested interval.
		/// </summary>
		Interpolated = 0x2,

		/// <summary>
		/// A mask that can be used to determine the data source bits.
		/// </summary>
		DataSourceMask = Raw | Calculated | Interpolated,

		/// <summary>
		/// The requested interval was only partly full of good data.
		/// </summary>
		Partial = 0x4,

		/// <summary>
		/// Extra data exists for the requested timestamp. For example, the client
		/// requested raw data for a time where a data change and one or more modified
		/// values exist.
		/// </summary>
		ExtraData = 0x8,

		/// <summary>
		/// Multiple values exist for the requested timestamp. Examine modification
		/// information to determine how the value was affected.
		/// </summary>
		MultipleValues = 0x10,
	}
}
