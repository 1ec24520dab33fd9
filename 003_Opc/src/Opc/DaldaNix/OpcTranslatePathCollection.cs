using Opc.Ua;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides a collection of translate path commands.
    /// </summary>
    public class OpcTranslatePathCollection
        : Collection<OpcTranslatePath>
    {
        /// <summary>
        /// Instantiates an empty collection.
        /// </summary>
        public OpcTranslatePathCollection()
        {
        }

        /// <summary>
        /// Instantiates the collection using the specified source.
        /// </summary>
        /// <param name="list">The source of the collection.</param>
        internal OpcTranslatePathCollection(BrowsePathCollection list)
        {
            // Each source browse path becomes one command in the same order, so results can later
            // be matched by index.
            Guard.ThrowIfNullDeep(list, nameof(list), false);
            foreach (var path in list)
            {
                Add(new OpcTranslatePath(path));
            }
        }
    }
}
