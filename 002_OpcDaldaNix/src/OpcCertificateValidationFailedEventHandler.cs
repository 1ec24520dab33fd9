using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the method that handles the CertificateValidationFailed event of an application.
    /// </summary>
    public delegate void OpcCertificateValidationFailedEventHandler(Object sender, OpcCertificateValidationFailedEventArgs e);
}
