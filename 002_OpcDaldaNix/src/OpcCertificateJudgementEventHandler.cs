using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the method that handles the judgement of a certificate.
    /// </summary>
    public delegate void OpcCertificateJudgementEventHandler(Object sender, OpcCertificateJudgementEventArgs e);
}
