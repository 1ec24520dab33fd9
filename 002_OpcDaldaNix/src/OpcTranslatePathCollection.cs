using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Represents a collection of <see cref="OpcTranslatePath" /> objects.
    /// </summary>
    public class OpcTranslatePathCollection : Collection<OpcTranslatePath>
    {
        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePathCollection" /> class.
        /// </summary>
        public OpcTranslatePathCollection()
        {
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePathCollection" /> class.
        /// </summary>
        internal OpcTranslatePathCollection(Opc.Ua.BrowsePathCollection browsePaths)
        {
            ArgumentValidator.NotNull(browsePaths, nameof(browsePaths), false);

            // Order is preserved, so entry i here corresponds to browsePaths[i].
            foreach (var pathContent in browsePaths)
            {
                this.Add(new OpcTranslatePath(pathContent));
            }
        }
    }
}
