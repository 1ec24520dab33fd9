using System;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the command a method node executes.
    /// </summary>
    public interface IOpcMethodCommand
    {
        /// <summary>
        /// Gets a value indicating whether the command can be executed in the context specified.
        /// </summary>
        bool CanExecute(OpcContext context);

        /// <summary>
        /// Gets a value indicating whether the user of the context specified can execute the command.
        /// </summary>
        bool CanUserExecute(OpcContext context);

        /// <summary>
        /// Executes the command with the input values specified and fills the output values.
        /// </summary>
        void Execute(OpcMethodContext context, IList<object> inputValues, IList<object> outputValues);
    }
}
