namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// The service kinds the client makes history values with: every value it makes comes from a
    /// HistoryRead, whether it is handed on as read or kept read-only.
    /// </summary>
    internal static class HistoryValueOptions
    {
        public const ServiceKind FromServer = ServiceKind.HistoryRead;

        public const ServiceKind ReadOnly = ServiceKind.HistoryRead;
    }
}
