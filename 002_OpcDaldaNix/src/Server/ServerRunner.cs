using System;
using System.Threading;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Runs a hosted server: <see cref="Start"/> starts it and returns when the run is to end;
    /// <see cref="Stop"/> stops it.
    /// </summary>
    internal abstract class ServerRunner
    {
        #region Private Fields

        private readonly ServerHost host;
        private readonly ManualResetEvent stopSignal;

        #endregion

        #region Constructors

        protected ServerRunner(ServerHost host)
        {
            this.host = host;
            this.stopSignal = new ManualResetEvent(false);
        }

        #endregion

        #region Events

        public event EventHandler Started;

        #endregion

        #region Methods

        /// <summary>
        /// Starts the server, raises <see cref="Started"/> and waits until the run is to end.
        /// </summary>
        public void Start()
        {
            this.host.Start();
            this.Started?.Invoke(this, EventArgs.Empty);

            this.WaitForEnd(this.stopSignal);
        }

        public void Stop()
        {
            this.host.Stop();
            this.stopSignal.Set();
        }

        /// <summary>
        /// Waits until the run is to end; the signal is set when the run is to end.
        /// </summary>
        protected abstract void WaitForEnd(ManualResetEvent signal);

        #endregion
    }
}
