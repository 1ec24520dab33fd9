/*
 * Internal enum of three certificate formats, with Application as zero.
 */
using Opc.Ua;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Opc.DaldaNix
{
    enum OpcCertificateFormat
    {
        Application,
        ApplicationOnly,
        Alternative
    }
}
