namespace Opc.DaldaNix.Services
{
    public interface IOpcServiceResponse
    {
        /// <summary>
        /// Get-only; Success is reported alongside the header result.
        /// </summary>
        IOpcServiceResponseHeader Header { get; }

        /// <summary>
        /// Gets a value indicating whether the request corresponding to the
        /// service response was successful or not.
        /// </summary>
        bool Success { get; }
    }
}
