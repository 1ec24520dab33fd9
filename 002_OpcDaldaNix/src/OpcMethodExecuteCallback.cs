using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method that executes an associated OPC UA method node.
    /// </summary>
    /// <param name="context">
    /// The method implementation context the callback belongs to.
    /// </param>
    /// <param name="inputArguments">
    /// The input arguments passed to the method invocation.
    /// </param>
    /// <param name="outputArguments">
    /// The output arguments returned from the method invocation.
    /// </param>
    public delegate void OpcMethodExecuteCallback(OpcMethodContext context, IList<object> inputArguments, IList<object> outputArguments);
}
