/*
 * Blocks the calling thread until Ctrl+C sets the signal, or until other code sets the signal
 * first.
 */
using System;
using System.Threading;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Runs a hosted server from a console until Ctrl+C is pressed.
    /// </summary>
    internal sealed class ConsoleServerRunner : ServerRunner
    {
        public ConsoleServerRunner(ServerHost host)
            : base(host)
        {
        }

        protected override void WaitForEnd(ManualResetEvent signal)
        {
            ConsoleCancelEventHandler handler = (sender, e) => {
                // Cancelling the key press keeps the process alive, so WaitOne returns and the
                // runner goes on normally.
                e.Cancel = true;
                signal.Set();
            };

            Console.CancelKeyPress += handler;

            try {
                signal.WaitOne();
            }
            finally {
                // Removing the handler in finally stops it from capturing Ctrl+C after the wait
                // ends or throws.
                Console.CancelKeyPress -= handler;
            }
        }
    }
}
