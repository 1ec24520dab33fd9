namespace Opc.DaldaNix
{
    using System;

    /// <summary>
    /// Represents a context for impersonating with a Windows account.
    /// </summary>
    /// <category>Impersonation</category>
    public abstract class OpcImpersonationContext : IDisposable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the object.
        /// </summary>
        protected OpcImpersonationContext()
        { }

        #endregion

        #region Public Methods

        /// <summary>
        /// When implemented in a derived class, undoes the impersonation 
        /// performed for the Windows account of this identity.
        /// </summary>
        public abstract void Undo();

        /// <inheritdoc />
        public void Dispose()
        {
            // This is the standard dispose pattern. Derived contexts release resources in
            // Dispose(bool), and finalization is suppressed after disposal.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion
    }
}
