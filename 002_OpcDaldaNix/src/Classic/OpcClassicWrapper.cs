using System;
using System.Net.NetworkInformation;
using System.Runtime.ExceptionServices;
using Opc.Ua;
using Opc.Ua.Server;

namespace Opc.DaldaNix.Classic
{
    /// <summary>
    ///     Represents the OPC Classic wrapper.
    /// </summary>
    internal class OpcClassicWrapper : IDisposable
    {
        /// <summary>
        /// Supplied by the manager. It either stops and disposes the server directly, or ends the
        /// monitoring thread and blocks until the server is disposed.
        /// </summary>
        private readonly Action stopWrapperServerAction;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcClassicWrapper" /> class.
        /// </summary>
        /// <param name="address">The address.</param>
        internal OpcClassicWrapper(Uri address, Action stopWrapperServerAction)
        {
            Assert.IsNotNull(address, nameof(address));

            Address = address;
            this.stopWrapperServerAction = stopWrapperServerAction;
        }

        /// <summary>
        /// Raised from the wrapper server's exception callback, possibly on any thread. Operation
        /// contexts keep only the exceptions raised on their own thread.
        /// </summary>
        public event EventHandler<FirstChanceExceptionEventArgs>? Exception;
        
        /// <summary>
        ///     Gets the address that clients connect to.
        /// </summary>
        /// <value>
        ///     The <see cref="Uri" /> that contains the address that clients connect to.
        /// </value>
        public Uri Address { get; }

        /// <summary>
        ///     Releases all memory and resources used by the wrapper.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal OpcClassicWrapperOperationContext CreateContext()
        {
            return new OpcClassicWrapperOperationContext(this);
        }
        
        internal void RaiseException(Exception exception)
        {
            // Does nothing when no handler is subscribed. The exception is not rethrown here.
            Exception?.Invoke(this, new FirstChanceExceptionEventArgs(exception));
        }

        /// <summary>
        ///     Releases all memory and resources of the wrapper as necessary.
        /// </summary>
        /// <param name="disposing">
        ///     <see langword="true" /> if the method is called by another method, such as
        ///     <see cref="Dispose()" />; or <see langword="false" /> if the method is called by a finalizer.
        /// </param>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // Runs only on an explicit Dispose. A finalizer call does not stop the server.
                stopWrapperServerAction();
            }
        }
    }
}
