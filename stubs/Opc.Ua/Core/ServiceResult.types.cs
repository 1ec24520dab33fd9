// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;

namespace Opc.Ua
{
    public partial class ServiceResult
    {
        /// <summary>Creates a result with a code and a text for an exception.</summary>
        public ServiceResult(StatusCode code, LocalizedText localizedText, Exception exception)
            : this(exception, code.Code, null, null, localizedText) { }
    }
}
