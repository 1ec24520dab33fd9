using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Represents a strongly typed list of <see cref="OpcTranslatePathResult" />
    ///     objects that can be accessed by index.
    /// </summary>
    public class OpcTranslatePathResultCollection : OpcResultCollection<OpcTranslatePathResult, Opc.Ua.BrowsePathResult, Opc.Ua.BrowsePathResultCollection>
    {
        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePathResultCollection" />
        ///     class with empty contents.
        /// </summary>
        public OpcTranslatePathResultCollection()
        {
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePathResultCollection" />
        ///     class with the given <paramref name="list" />.
        /// </summary>
        /// <param name="list">
        ///     A <see cref="OpcTranslatePathResult" /> collection to fill this collection with.
        /// </param>
        public OpcTranslatePathResultCollection(System.Collections.Generic.IList<OpcTranslatePathResult> list)
            : base(list)
        {
        }
        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePathResultCollection" />
        ///     class with the given OPC UA <paramref name="results" />.
        /// </summary>
        /// <param name="results">
        ///     A <see cref="BrowsePathResultCollection" /> wrapping a collection of OPC UA
        ///     browse path results to wrap in this collection.
        /// </param>
        internal OpcTranslatePathResultCollection(Opc.Ua.BrowsePathResultCollection results) : base(results)
        { }

        /// <summary>
        /// Results built here carry no command until SetCommand attaches one. A null content throws
        /// from the result constructor.
        /// </summary>
        private protected override OpcTranslatePathResult CreateItem(Opc.Ua.BrowsePathResult content) => new OpcTranslatePathResult(content);
    }
}
