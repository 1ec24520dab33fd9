namespace Opc.DaldaNix
{
    public partial class OpcTypeDecodingFailedEventArgs
    {
        /// <summary>
        /// The stack trace of the operation, captured on first use.
        /// </summary>
        private OpcEncodingStackTrace stackTrace;
    }
}
