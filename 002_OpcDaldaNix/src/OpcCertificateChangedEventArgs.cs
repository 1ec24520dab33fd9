/*
 * Carries the new certificate for a certificate-changed event, and the constructor rejects null so
 * Certificate is never null.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Opc.DaldaNix
{
	public class OpcCertificateChangedEventArgs : EventArgs
	{
		public OpcCertificateChangedEventArgs(X509Certificate2 certificate)
		{
			Guard.NotNull(certificate, nameof(certificate));

			this.Certificate = certificate;
		}

		public X509Certificate2 Certificate { get; }
	}
}
