using System;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Provides a set of properties used to control encoder behavior.
	/// </summary>
	public class OpcEncodingOptions
	{
		/// <summary>
		/// Both fields start unset: the line length is null and omitting defaults is false.
		/// </summary>
		private Int32? maxByteStringLineLength;
		private Boolean omitDefaultValues;

		/// <summary>
		/// Initializes a new <see cref="OpcEncodingOptions"/> instance.
		/// </summary>
		public OpcEncodingOptions() {

		}

		/// <summary>
		/// Gets or sets the maximum line length of byte string values.
		/// </summary>
		public Int32? MaxByteStringLineLength {
			get { return this.maxByteStringLineLength; }
			set { this.maxByteStringLineLength = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether default values are omitted when 
		/// structured types are written or not.
		/// </summary>
		public Boolean OmitDefaultValues {
			get { return this.omitDefaultValues; }
			set { this.omitDefaultValues = value; }
		}
	}
}
