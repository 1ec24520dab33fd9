using System;
using System.Threading;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Runs a hosted server in a process without a user session until the process exits.
    /// </summary>
    internal sealed class ServiceServerRunner : ServerRunner
    {
        public ServiceServerRunner(ServerHost host)
            : base(host)
        {
        }

        protected override void WaitForEnd(ManualResetEvent signal)
        {
            EventHandler handler = (sender, e) => signal.Set();

            AppDomain.CurrentDomain.ProcessExit += handler;

            try {
                signal.WaitOne();
            }
            finally {
                AppDomain.CurrentDomain.ProcessExit -= handler;
            }
        }
    }
}
