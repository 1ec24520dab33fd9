namespace Opc.DaldaNix
{
	/// <summary>
	/// The supported formats for an OPC certificate.
	/// </summary>
	internal enum OpcCertificateFormat
		: int
	{
		/// <summary>
		/// The certificate matches the OPC application certificate format.
		/// </summary>
		Application = 0,

		/// <summary>
		/// The certificate matches the OPC application-only certificate format.
		/// </summary>
		ApplicationOnly = 1,

		/// <summary>
		/// The certificate matches the OPC alternative certificate format.
		/// </summary>
		Alternative = 2
	}
}
