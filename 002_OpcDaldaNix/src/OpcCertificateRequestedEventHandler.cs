using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the method that handles the CertificateRequested event of an application.
    /// </summary>
    public delegate void OpcCertificateRequestedEventHandler(Object sender, OpcCertificateRequestedEventArgs e);
}
