// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System.Linq;

namespace Opc.Ua
{
    public partial class EncodeableFactory
    {
        /// <summary>The global factory knows the stack's own structures from the start.</summary>
        static EncodeableFactory()
        {
            var types = typeof(EncodeableFactory).Assembly.GetTypes()
                .Where(t => t.Namespace != null && t.Namespace.StartsWith("Opc.Ua", System.StringComparison.Ordinal) && typeof(IEncodeable).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.IsGenericTypeDefinition);
            foreach (var type in types)
            {
                GlobalFactory.AddEncodeableType(type);
            }
        }
    }
}
