namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the texts the code looks up by key. They stay hidden: the text is made from the key
    /// alone (see <see cref="ResourceStringCache"/>).
    /// </summary>
    internal static class OpcKey
    {
        #region Properties

        /// <summary>
        /// Gets the text of the key LocalizedText_IOpcContainer.
        /// </summary>
        internal static string LocalizedText_IOpcContainer => ResourceStringCache.Q(nameof(LocalizedText_IOpcContainer));

        #endregion
    }
}
