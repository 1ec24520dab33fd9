using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the rules certificates are validated by.
    /// </summary>
    [Flags]
    public enum OpcCertificateValidationRules
    {
        /// <summary>
        /// The default rules.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Certificates signed with SHA1 are rejected.
        /// </summary>
        RejectSHA1Signed = 1 << 0
    }
}
