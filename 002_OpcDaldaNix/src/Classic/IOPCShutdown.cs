using System;

namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// The interface the wrapper probes a wrapped OPC Classic server with: the state it returns
    /// is a <see cref="tagOPCSHUTDOWNSTATE"/> the caller frees.
    /// </summary>
    internal interface IOPCShutdown
    {
        void GetState(out IntPtr pState);
    }
}
