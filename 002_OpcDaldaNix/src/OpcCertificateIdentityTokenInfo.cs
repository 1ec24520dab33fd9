/*
 * Describes a certificate-based identity token by fixing the token type to Certificate and
 * exposing the given certificate. Only code inside the library can construct it.
 */
namespace Opc.DaldaNix
{
	using System.Security.Cryptography.X509Certificates;
	using Opc.DaldaNix.Server;

	public class OpcCertificateIdentityTokenInfo : OpcIdentityTokenInfo
	{
		internal OpcCertificateIdentityTokenInfo(X509Certificate2 certificate)
			: base(OpcAccessControlTokenType.Certificate)
		{
			this.Certificate = certificate;
		}

		public X509Certificate2 Certificate { get; }
	}
}
