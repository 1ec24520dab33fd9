using System;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Both members are settable, so a handler can replace the result.
    /// </summary>
    public interface IOpcServiceResponseHeader
    {
        /// <summary>
        /// Gets or sets the service response <see cref="OpcResult"/>.
        /// </summary>
        OpcResult Result { get; set; }

        /// <summary>
        /// Gets or sets the service response timestamp.
        /// </summary>
        DateTime Timestamp { get; set; }
    }
}
