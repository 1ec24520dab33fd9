using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides a collection of translate results.
    /// </summary>
    public class OpcTranslatePathResultCollection
        : OpcResultCollection<OpcTranslatePathResult, BrowsePathResult, BrowsePathResultCollection>
    {
        /// <summary>
        /// Instantiates an empty collection.
        /// </summary>
        public OpcTranslatePathResultCollection()
        {
        }

        /// <summary>
        /// Instantiates the collection using the specified list of results.
        /// </summary>
        /// <param name="list">The list of results.</param>
        public OpcTranslatePathResultCollection(IList<OpcTranslatePathResult> list)
            : base(list)
        {
        }

        /// <summary>
        /// Instantiates the collection using the specified source.
        /// </summary>
        /// <param name="list">The source of the list.</param>
        internal OpcTranslatePathResultCollection(BrowsePathResultCollection list)
            : base(list)
        {
        }

        /// <summary>
        /// Results made here carry no command; callers that know the request must call SetCommand
        /// to link them.
        /// </summary>
        private protected override OpcTranslatePathResult CreateResult(BrowsePathResult unit)
        {
            // The content's status becomes the result's status, so one failed path does not fail
            // the whole collection.
            var result = new OpcTranslatePathResult(unit);

            return result;
        }
    }
}
