using System;
namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC state machine.
    /// </summary>
    public interface IOpcStateMachine
    {
        /// <summary>
        /// The current state.
        /// </summary>
        OpcText CurrentState { get; set; }
        /// <summary>
        /// The name.
        /// </summary>
        OpcName        Name { get; }
        /// <summary>
        /// The last transition.
        /// </summary>
        OpcText LastTransition { get; set; }
        /// <summary>
        /// Checks if the state machine supports the current state.
        /// </summary>
        bool SupportsCurrentState { get; }

        /// <summary>
        /// Checks is the change from the current state to the new state is valid.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="newState">The state to switch to.</param>
        bool CanChangeStateTo(OpcContext context, object newState);
        /// <summary>
        /// Checks is the change from the old state to the new state is valid.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="oldState">The current state.</param>
        /// <param name="newState">The state to switch to.</param>
        bool CanChangeStateTo(OpcContext context, object oldState, object newState);

        /// <summary>
        /// Changes the current state to the new state.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="newState">The state to switch to.</param>
        void ChangeStateTo(OpcContext context, object newState);

        /// <summary>
        /// Gets a sub-states machine without naming a state; the overload below takes the state
        /// explicitly.
        /// </summary>
        IOpcStateMachine GetSubStatesMachine();
        /// <summary>
        /// The state is an untyped Object here, so a state of the wrong type is not caught at
        /// compile time. IOpcStateMachine&lt;T&gt; offers a typed overload that returns
        /// IOpcStateMachine&lt;TSubStates&gt;.
        /// </summary>
        IOpcStateMachine GetSubStatesMachine(Object state);
    }
}
