using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Opc.DaldaNix.Classic
{
    /// <summary>
    ///     Represents the operational context of the OPC Wrapper.
    /// </summary>
    internal class OpcClassicWrapperOperationContext : IDisposable
    {
        private readonly List<Exception> exceptions;
        private readonly Int32 threadId;
        private readonly OpcClassicWrapper wrapper;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcClassicWrapperOperationContext"/> class.
        /// </summary>
        /// <param name="wrapper"></param>
        internal OpcClassicWrapperOperationContext(OpcClassicWrapper wrapper)
        {
            exceptions = new List<Exception>();
            // Only exceptions raised on the creating thread are collected, so operations running
            // on other threads do not mix into this context.
            threadId = Thread.CurrentThread.ManagedThreadId;
            this.wrapper = wrapper;
            // Subscribes on creation, and Dispose is what unsubscribes. Until then, the wrapper
            // keeps this context alive and the context keeps collecting.
            this.wrapper.Exception += HandleWrapperException;
        }

        /// <summary>
        ///     Releases all memory and resources used by the manager.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Releases all memory and resources of the manager as necessary.
        /// </summary>
        /// <param name="disposing">
        ///     <see langword="true" /> if the method is called by another method, such as
        ///     <see cref="Dispose()" />; or <see langword="false" /> if the method is called by a finalizer.
        /// </param>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                wrapper.Exception -= HandleWrapperException;
            }
        }

        public IEnumerable<Exception> GetExceptions()
        {
            // Returns a snapshot array, so the caller's enumeration is not affected when later
            // exceptions are added.
            return exceptions.ToArray();
        }
        
        private void HandleWrapperException(Object? sender, FirstChanceExceptionEventArgs e)
        {
            // remember all exceptions that are thrown while executing e.g. an OPC method calls in the context of the wrapper
            if (Thread.CurrentThread.ManagedThreadId == threadId)
                exceptions.Add(e.Exception);
        }
    }
}
