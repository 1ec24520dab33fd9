using System.Collections.ObjectModel;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of <see cref="OpcReadNode"/> instances.
    /// </summary>
    public class OpcReadNodeCollection : System.Collections.ObjectModel.Collection<OpcReadNode>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeCollection"/> class.
        /// </summary>
        public OpcReadNodeCollection() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadNodeCollection"/> class.
        /// </summary>
        /// <param name="list">
        /// The native <see cref="ReadValueIdCollection"/> to wrap.
        /// </param>
        internal OpcReadNodeCollection(ReadValueIdCollection list)
        {
            // The list must not be null. Each native entry is copied into a new wrapper, so later
            // changes to the list are not reflected here.
            Guard.ThrowIfNullDeep(list, nameof(list), false);

            foreach (var listItem in list)
            {
                this.Add(new OpcReadNode(listItem));
            }
        }

        #endregion
    }
}
