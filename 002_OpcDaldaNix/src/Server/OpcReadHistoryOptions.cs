using System;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Specifies optional behavior when reading historical events using
    /// the <see cref="OpcServer.ReadHistoryEvents(OpcContext, OpcNodeId, DateTime?, DateTime?, uint, string, OpcReadHistoryOptions)"/>
    /// method.
    /// </summary>
    [Flags]
    public enum OpcReadHistoryOptions
    {
        /// <summary>
        /// Do not any specify any options.
        /// </summary>
        None = 0,

        /// <summary>
        /// The only flag defined; None | Modified still equals Modified, which is 1.
        /// </summary>
        Modified = 1
    }
}
