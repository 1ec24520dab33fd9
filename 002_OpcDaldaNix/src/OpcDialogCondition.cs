namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the state of an OPC UA dialog condition node.
    /// </summary>
    public class OpcDialogCondition
        : OpcCondition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDialogCondition"/> class.
        /// </summary>
        [Binding]
        public OpcDialogCondition(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore)
        { }

        /// <summary>
        /// Gets the response when the dialog is cancelled.
        /// </summary>
        public int CancelResponse =>
            DataStore.Get<int>(
                ResourceStringCache.Lookup(415151990));

        /// <summary>
        /// Gets the response if no value is recorded.
        /// </summary>
        public int DefaultResponse =>
            DataStore.Get<int>(
                ResourceStringCache.Lookup(415151967));

        /// <summary>
        /// Gets a value that indicates whether the dialog is active.
        /// </summary>
        public bool IsActive =>
            DataStore.Get<bool>(
                OpcAttribute.Value,
                new OpcName[]
                {
                    (OpcName)ResourceStringCache.Lookup(415152020),
                    (OpcName)ResourceStringCache.Lookup(415048424)
                });

        /// <summary>
        /// Gets the last response.
        /// </summary>
        public int LastResponse =>
            DataStore.Get<int>(
                ResourceStringCache.Lookup(415151899));

        /// <summary>
        /// Gets the response when the 'OK' response is recorded.
        /// </summary>
        public int OkResponse =>
            DataStore.Get<int>(
                ResourceStringCache.Lookup(415151937));

        /// <summary>
        /// Gets the prompt.
        /// </summary>
        public OpcText Prompt =>
            DataStore.Get<OpcText>(
                ResourceStringCache.Lookup(415152058));

        /// <summary>
        /// Gets a collection of optional responses.
        /// </summary>
        public OpcText[] ResponseOptions =>
            DataStore.Get<OpcText[]>(
                ResourceStringCache.Lookup(415152055));
    }
}
