namespace Opc.DaldaNix.Server {
    using System;

    /// <summary>
    /// Provides a set of custom extension methods for <see cref="OpcFiniteStateMachineNode"/> instances.
    /// </summary>
    public static class OpcStateMachineNodeExtension {
        /// <summary>
        /// Changes the state of the state machine to the specified <paramref name="value"/>.
        /// </summary>
        /// <param name="stateMachineNode">The <see cref="OpcFiniteStateMachineNode"/> object whose state is changed.</param>
        /// <param name="context">
        /// The <see cref="OpcContext"/> that preserves custom state information when invoking the method.
        /// </param>
        /// <param name="value">The new state for the state machine.</param>
        public static void ChangeState(this OpcFiniteStateMachineNode stateMachineNode, OpcContext context, uint value) {
            // Both arguments are required. The context supplies the stack system context for
            // SetState and is also passed to any OpcException raised below.
            ArgumentValidator.Ensure(stateMachineNode, "stateMachineNode", false);
            ArgumentValidator.Ensure(context, "context", false);

            // This cast assumes every OpcFiniteStateMachineNode also implements the container
            // interface for the stack's FiniteStateMachineState. A node that does not would throw
            // InvalidCastException here, outside the try block.
            var stateMachineState = ((IOpcContainer<Opc.Ua.FiniteStateMachineState>)stateMachineNode).Content;

            try {
                // Any exception thrown by SetState is rethrown as OpcException, so callers only
                // need to catch one type.
                stateMachineState.SetState(((IOpcContainer<Opc.Ua.ISystemContext>)context).Content, value);
            }
            catch (Opc.Ua.ServiceResultException ex) {
                // The stack's own ServiceResultException keeps its status code through this
                // overload. This catch must stay ahead of the general one, or every failure would
                // be reported as plain Bad.
                throw new OpcException(context, ex);
            }
            catch (Exception ex) {
                // Any other failure is reported with the generic Bad status, and the original
                // exception is kept as its cause.
                throw new OpcException(context, OpcStatusCode.Bad, ex);
            }
        }
    }
}
