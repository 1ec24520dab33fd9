using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// A disposable resource that tells when it has been disposed.
    /// </summary>
    internal interface IOpcComponent : IDisposable
    {
        /// <summary>
        /// Occurs when the component has been disposed.
        /// </summary>
        event EventHandler Disposed;
    }
}
