using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a <see cref="System.EventArgs"/> class for the
    /// <see cref="OpcClient.ClientStateChanged"/> event.
    /// </summary>
    public class OpcClientStateChangedEventArgs : EventArgs
    {
        private readonly OpcClientState newState;
        private readonly OpcClientState oldState;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClientStateChangedEventArgs"/> class.
        /// </summary>
        public OpcClientStateChangedEventArgs(OpcClientState oldState, OpcClientState newState)
        {
            this.oldState = oldState;
            this.newState = newState;
        }

        /// <summary>
        /// Gets the current <see cref="OpcClientState"/>.
        /// </summary>
        public OpcClientState NewState
        {
            get { return this.newState; }
        }

        /// <summary>
        /// Gets the previous <see cref="OpcClientState"/>.
        /// </summary>
        public OpcClientState OldState
        {
            get { return this.oldState; }
        }
    }
}
