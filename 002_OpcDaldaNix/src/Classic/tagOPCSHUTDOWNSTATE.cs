using System.Runtime.InteropServices;

namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// The state an <see cref="IOPCShutdown"/> returns; the caller destroys and frees it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct tagOPCSHUTDOWNSTATE
    {
    }
}
