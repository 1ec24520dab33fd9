using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides data for events that raised notifications about nodes.
    /// </summary>
    /// <seealso cref="EventArgs" />
    public class OpcNodeEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeEventArgs" /> class.
        /// </summary>
        public OpcNodeEventArgs()
        {
        }
    }
}
