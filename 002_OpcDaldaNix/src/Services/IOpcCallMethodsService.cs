using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public interface IOpcCallMethodsService :
        IOpcService<OpcCallMethodsResponse, OpcCallMethodsRequest>
    {
        /// <summary>
        /// Results come back as the OPC UA stack's CallMethodResultCollection, not a DaldaNix type.
        /// </summary>
        [System.CLSCompliant(false)]
        Ua.CallMethodResultCollection CallMethods(
            IEnumerable<OpcCallMethod> methodsToCall);

        /// <summary>
        /// Calling with no arguments passes an empty array, not null.
        /// </summary>
        [System.CLSCompliant(false)]
        Ua.CallMethodResultCollection CallMethods(
            params OpcCallMethod[] methodsToCall);
    }
}
