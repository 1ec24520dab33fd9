/*
 * Contract for calling methods. It takes calls as a sequence or as a params array and returns an
 * Opc.Ua CallMethodResultCollection.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public interface IOpcCallMethodsService :
        IOpcService<OpcCallMethodsResponse, OpcCallMethodsRequest>
    {
        [CLSCompliant(false)]
        Opc.Ua.CallMethodResultCollection CallMethods(IEnumerable<OpcCallMethod> methodsToCall);

        [CLSCompliant(false)]
        Opc.Ua.CallMethodResultCollection CallMethods(params OpcCallMethod[] methodsToCall);
    }
}
