using System;

namespace Opc.DaldaNix {

        /// Represents an context for the client identity impersonation.
        public abstract class OpcImpersonationContext : IDisposable {

                /// Initializes a new instance of the OpcImpersonationContext class.
                protected OpcImpersonationContext() { }

                /// Releases all resources used by this instance.
                public void Dispose() {

                        Dispose(true);
                        // The finalizer is suppressed even though no finalizer is declared here,
                        // so a subclass that adds one is not finalized twice.
                        GC.SuppressFinalize(this);
                }

                /// Releases the unmanaged resources used by this instance and optionally releases
                /// the managed resources.
                ///  A boolean value indicating whether or not managed resources should be disposed.
                protected virtual void Dispose(Boolean disposing) { }

                /// Stops impersonating the client identity.
                public abstract void Undo();
        }
}
