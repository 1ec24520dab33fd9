namespace Opc.DaldaNix
{
    // The texts of these resources are not part of the code; each text is made from the name of
    // its resource (and the placeholders of the values a caller formats into it).

    /// <summary>
    /// Provides the texts the data objects show for their fields.
    /// </summary>
    internal static class FxStrings
    {
        internal static string Null => "Null";
        internal static string ConstMemberToString => "ConstMemberToString: {0} {1}";
    }

    /// <summary>
    /// Provides the texts of the messages of the data objects.
    /// </summary>
    internal static class FxResources
    {
        internal static string EnumerationRequiresMoveNextCall => "EnumerationRequiresMoveNextCall";
    }
}
