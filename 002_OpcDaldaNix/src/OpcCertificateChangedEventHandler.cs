using System;
namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the method that handles the <see cref="OpcCertificateStore.CertificateChanged"/>
    /// event.
    /// </summary>
    public delegate void OpcCertificateChangedEventHandler(Object sender, OpcCertificateChangedEventArgs e);
}
