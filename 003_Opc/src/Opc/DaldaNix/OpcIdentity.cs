using System;

namespace Opc.DaldaNix {

        /// Represents the identity of an OPC client.
        public abstract class OpcIdentity {

                /// Initializes a new instance of the OpcIdentity class.
                ///  An object that encapsulates the identity.
                protected OpcIdentity(Object token) {

                        // A null token is rejected here, so Token is never null for any identity.
                        Guard.ThrowIfNullDeep(token, nameof(token), false);

                        this.token = token;
                }

                /// Gets the name to display for the OPC client identity.
                public abstract String DisplayName { get; }

                /// Gets an object that encapsulates the identity.
                public Object Token {

                        get {
                                return token;
                        }
                }

                private readonly Object token;

                /// Starts impersonating the client identity.
                /// An System.IDisposable object that can be used to stop impersonating the client
                /// identity.
                public abstract OpcImpersonationContext Impersonate();
        }
}
