/*
 * Turns an OPC UA qualified name into a fixed OpcName, and passes a null name through as null.
 */
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal static class OpcNameExtension
    {
        [DebuggerStepThrough]
        public static OpcName AsFixed(this QualifiedName name)
        {
            if (name == null)
            {
                return null;
            }

            return new OpcName(name).AsFixed();
        }
    }
}
