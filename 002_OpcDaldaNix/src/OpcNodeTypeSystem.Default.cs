using System.Diagnostics;

namespace Opc.DaldaNix
{
    public abstract partial class OpcNodeTypeSystem
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile OpcNodeTypeSystem s_default;

        /// <summary>
        /// Gets the type system of the node types that the OPC UA specification predefines.
        /// </summary>
        public static OpcNodeTypeSystem Default
        {
            get
            {
                if (s_default == null)
                {
                    s_default = new OpcUaNodeTypeSystem();
                }

                return s_default;
            }
        }
    }
}
