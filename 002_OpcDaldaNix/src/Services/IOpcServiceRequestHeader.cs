using System;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// TimeoutHint is a long in milliseconds; 5000 means five seconds.
    /// </summary>
    public interface IOpcServiceRequestHeader
    {
        /// <summary>
        /// Gets or sets the service request timestamp.
        /// </summary>
        DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the service request timeout in milliseconds.
        /// </summary>
        long TimeoutHint { get; set; }
    }
}
