namespace Opc.DaldaNix
{
	/// <summary>
	/// Represents an OPC state machine with states of the specified type.
	/// </summary>
	/// <typeparam name="T">The type of the states.</typeparam>
	public interface IOpcStateMachine<T>
		: IOpcStateMachine
	{

        /// <summary>
        /// Checks is the change from the current state to the new state is valid.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="newState">The state to switch to.</param>
        bool CanChangeStateTo(OpcContext context, T newState);
        /// <summary>
        /// Checks is the change from the old state to the new state is valid.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="oldState">The current state.</param>
        /// <param name="newState">The state to switch to.</param>
        bool CanChangeStateTo(OpcContext context, T oldState, T newState);

        /// <summary>
        /// Changes the current state to the new state.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="newState">The new state.</param>
        void ChangeStateTo(OpcContext context, T newState);

        /// <summary>
        /// Gets the state machine that owns the states of the specified state value.
        /// </summary>
        IOpcStateMachine<TSubStates> GetSubStatesMachine<TSubStates>(T state);
    }
}
