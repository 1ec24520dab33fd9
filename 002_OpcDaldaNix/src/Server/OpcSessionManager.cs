using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// The session manager of an <see cref="OpcServer"/>; it is made while the server instance
    /// starts, so the instance data and configuration exist.
    /// </summary>
    internal class OpcSessionManager : SessionJudgeManager
    {
        public OpcSessionManager(OpcServer owner)
            : base(owner)
        {
        }
    }
}
