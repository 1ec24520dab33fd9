using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the method that handles a request to create a certificate.
    /// </summary>
    public delegate void OpcCertificateQueryInstanceEventHandler(Object sender, OpcCertificateQueryInstanceEventArgs e);
}
