#region Using Directives

using Opc.Ua;

using System.Collections.ObjectModel;

#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of nodes to be read from an OPC UA server.
    /// </summary>
    public class OpcReadNodeCollection : Collection<OpcReadNode>
    {
        #region Public Construtors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeCollection"/> class.
        /// </summary>
        public OpcReadNodeCollection()
        {
            /* No additional initializations required. */
        }

        #endregion

        #region Internal Constructors

        /// <summary>
        /// Copies each stack entry into a new OpcReadNode, keeping the order of the source
        /// collection.
        /// </summary>
        internal OpcReadNodeCollection(ReadValueIdCollection collection)
        {
            ArgumentValidator.NotNull(collection, nameof(collection), false);

            foreach (var item in collection)
            {
                Add(new OpcReadNode(item));
            }
        }

        #endregion
    }
}
