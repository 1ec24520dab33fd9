using System;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Provides pre-defined transport profiles.
	/// </summary>
	public static class OpcTransportProfiles
	{
		/// <summary>
		/// The secure sockets HTTP transport protocol using OPC-UA specific binary encoding.
		/// </summary>
		public static readonly Uri HttpsBinary = new Uri( "http://opcfoundation.org/UA-Profile/Transport/https-uabinary" );

		/// <summary>
		/// The UA-TCP binary stream transport profile.
		/// </summary>
		public static readonly Uri UaTcp = new Uri( "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary" );

		/// <summary>
		/// Gets the profile URI for the specified transport profile.
		/// </summary>
		/// <param name="profile">The transport profile.</param>
		/// <returns>The absolute URI that represents the protocol profile.</returns>
		public static Uri GetProfileUri( OpcTransportProfile profile )
		{
			// Only the two known profiles map to a URI.
			if (profile == OpcTransportProfile.HttpsBinary) return HttpsBinary;
			if (profile == OpcTransportProfile.UaTcp) return UaTcp;

			// Any other profile value, including undefined enum values, is rejected.
			throw new ArgumentException();
		}
	}
}
