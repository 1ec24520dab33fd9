namespace Opc.DaldaNix
{
    public partial class OpcTypeEncodingFailedEventArgs
    {
        /// <summary>
        /// The stack trace of the operation, captured on first use.
        /// </summary>
        private OpcEncodingStackTrace stackTrace;
    }
}
