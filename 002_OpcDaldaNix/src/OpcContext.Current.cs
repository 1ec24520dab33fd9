using System;

namespace Opc.DaldaNix
{
    public partial class OpcContext
    {
        [ThreadStatic]
        private static OpcContext current;

        /// <summary>
        /// Gets or sets the context of the operation the calling thread processes.
        /// </summary>
        internal static OpcContext Current
        {
            get => current;
            set => current = value;
        }
    }
}
