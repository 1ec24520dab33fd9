using Opc.Ua;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// A session that can judge a request made in it.
    /// </summary>
    internal interface ISessionJudge
    {
        /// <summary>
        /// Returns true when the session is kept.
        /// </summary>
        bool Judge(ServiceResult timeoutHint, RequestHeader requestHeader, RequestImpeachment impeachment);
    }
}
