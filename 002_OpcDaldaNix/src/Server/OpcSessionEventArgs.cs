namespace Opc.DaldaNix.Server {
    using System;

    /// <summary>
    /// Provides data for all server events concerning management and maintenance of an <see cref="OpcSession"/>.
    /// </summary>
    public class OpcSessionEventArgs : EventArgs {
        /// <summary>
        /// Set once in the constructor and never reassigned, so Session is never null.
        /// </summary>
        private OpcSession session;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSessionEventArgs"/> class.
        /// </summary>
        /// <param name="session">The <see cref="OpcSession"/> associated with the event.</param>
        public OpcSessionEventArgs(OpcSession session) {
            // Null is rejected so that handlers can use Session without checking it.
            ArgumentValidator.Ensure(session, "session", false);

            this.session = session;
        }

        /// <summary>
        /// Gets the <see cref="OpcSession"/> associated with this event.
        /// </summary>
        public OpcSession Session {
            get { return session; }
        }
    }
}
