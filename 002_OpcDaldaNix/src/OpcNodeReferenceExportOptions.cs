namespace Opc.DaldaNix
{
	/// <name node="OpcNodeReferenceExportOptions.Class">
	/// <summary>
	/// Specifies hints to use when exporting address space nodes into a OPC UA
	/// NodeSet-based XML file.
	/// </summary>
	/// </name>
	public class OpcNodeReferenceExportOptions
	{
		/// <summary>
		/// All omit flags default to false, so every listed reference is exported unless a flag is
		/// set.
		/// </summary>
		bool _omitHasDescription;
		bool _omitHasEncoding;
		bool _omitHasSubtype;

		/// <name node="OpcNodeReferenceExportOptions.Constructor_Default">
		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="OpcNodeReferenceExportOptions" /> class.
		/// </summary>
		/// </name>
		public OpcNodeReferenceExportOptions()
		{
		}

		/// <name node="OpcNodeReferenceExportOptions.Property_OmitHasDescription">
		/// <summary>
		/// Gets or sets a value indicating whether to omit HasDescription reference.
		/// </summary>
		/// <remarks>
		/// If the value of this property is <c>true</c>, the HasDescription reference being
		/// omited from the exported node set file. Otherwise, the HasDescription reference
		/// will be presented in the node set file.
		/// </remarks>
		/// </name>
		public bool OmitHasDescription
		{
			// True drops HasDescription references from the exported node set.
			get => _omitHasDescription;
			set => _omitHasDescription = value;
		}

		/// <name node="OpcNodeReferenceExportOptions.Property_OmitHasEncoding">
		/// <summary>
		/// Gets or sets a value indicating whether to omit HasEncoding reference.
		/// </summary>
		/// <remarks>
		/// If the value of this property is <c>true</c>, the HasEncoding reference being
		/// omited from the exported node set file. Otherwise, the HasEncoding reference
		/// will be presented in the node set file.
		/// </remarks>
		/// </name>
		public bool OmitHasEncoding
		{
			// True drops HasEncoding references from the exported node set.
			get => _omitHasEncoding;
			set => _omitHasEncoding = value;
		}

		/// <name node="OpcNodeReferenceExportOptions.Property_OmitHasSubtype">
		/// <summary>
		/// Gets or sets a value indicating whether to omit HasSubtype reference.
		/// </summary>
		/// <remarks>
		/// If the value of this property is <c>true</c>, the HasSubtype reference being
		/// omited from the exported node set file. Otherwise, the HasSubtype reference
		/// will be presented in the node set file.
		/// </remarks>
		/// </name>
		public bool OmitHasSubtype
		{
			// True drops HasSubtype references from the exported node set.
			get => _omitHasSubtype;
			set => _omitHasSubtype = value;
		}
	}
}
