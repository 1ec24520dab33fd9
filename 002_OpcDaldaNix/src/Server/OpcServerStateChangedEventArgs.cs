using System;

namespace Opc.DaldaNix.Server
{
	/// <summary>
	/// Provides the new and old state of a server.
	/// </summary>
	public class OpcServerStateChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Both states are fixed at construction, so every handler sees the same pair.
		/// </summary>
		private readonly OpcServerState newState;
		private readonly OpcServerState oldState;

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServerStateChangedEventArgs"/>
		/// class with the specified <paramref name="oldState"/> and
		/// <paramref name="newState"/>.
		/// </summary>
		/// <param name="oldState">
		/// The old state of the server.
		/// </param>
		/// <param name="newState">
		/// The new state of the server.
		/// </param>
		public OpcServerStateChangedEventArgs(OpcServerState oldState, OpcServerState newState)
		{
			// Old and new states are not compared, so equal values are accepted.
			this.oldState = oldState;
			this.newState = newState;
		}

		/// <summary>
		/// Gets the new state of the server.
		/// </summary>
		/// <value>
		/// The new state of the server.
		/// </value>
		public OpcServerState NewState => this.newState;

		/// <summary>
		/// Gets the old state of the server.
		/// </summary>
		/// <value>
		/// The old state of the server.
		/// </value>
		public OpcServerState OldState => this.oldState;
	}
}
