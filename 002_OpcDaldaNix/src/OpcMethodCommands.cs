/*
 * Exposes one shared command object that lets any caller through its checks and then reports the
 * call as not implemented by setting the method context's result to BadNotImplemented.
 */
namespace Opc.DaldaNix
{
    /// <summary>
    ///   Provides commonly used <see cref="IOpcMethodCommand"/> methods.
    /// </summary>
    public static class OpcMethodCommands
    {
        /// <summary>
        /// Created once and returned by NotImplemented, so every caller gets the same stateless
        /// object.
        /// </summary>
        private static readonly IOpcMethodCommand notImplementedCommand
            = new NotImplementedCommand();

        /// <summary>
        ///   Gets the method command returning the
        ///   <see cref="OpcStatusCode.BadNotImplemented"/> result.
        /// </summary>
        public static IOpcMethodCommand NotImplemented
            => notImplementedCommand;

        private sealed class NotImplementedCommand
            : IOpcMethodCommand
        {
            public NotImplementedCommand()
            {
            }

            public bool CanExecute(OpcContext context)
            {
                // Returning true lets the call reach Execute, where the not-implemented status is
                // set.
                return true;
            }

            public bool CanUserExecute(OpcContext context)
            {
                return true;
            }

            public void Execute(
                OpcMethodContext context,
                System.Collections.Generic.IList<object> inputValues,
                System.Collections.Generic.IList<object> outputValues)
            {
                // Input and output lists are left untouched; only the context's result changes.
                context.Result = new OpcResult(
                    OpcStatusCode.BadNotImplemented);
            }
        }
    }
}
