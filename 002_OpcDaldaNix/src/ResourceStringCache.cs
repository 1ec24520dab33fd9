// The string ids looked up by number stand under several names in the callers; each name points
// at ResourceStringCache. StringTable keeps naming the stack's table, which forwards the lookups.
global using StringResources = ResourceStringCache;
global using MC = ResourceStringCache;
global using StringResolver = ResourceStringCache;
global using LookupStrings = ResourceStringCache;
global using StringTable = Opc.Ua.StringTable;

using System.Globalization;

/// <summary>
/// Looks up the strings the code hides behind ids. They stay hidden: the text is made from the id
/// alone.
/// </summary>
internal static partial class ResourceStringCache
{
    #region Methods

    public static string Lookup(int id) => "#" + id.ToString(CultureInfo.InvariantCulture);
    public static string a(int id) => Lookup(id);
    public static string Get(int id) => Lookup(id);
    public static string GetString(int id) => Lookup(id);
    public static string Resolve(int id) => Lookup(id);
    public static string Q(int id) => Lookup(id);
    public static string Q(string id) => "#" + id;

    #endregion

    #region Nested Types

    /// <summary>
    /// The names of the arguments the checks report.
    /// </summary>
    internal static class ArgumentName
    {
        public const string client = nameof(client);
        public const string condition = nameof(condition);
        public const string conditionNode = nameof(conditionNode);
        public const string configuration = nameof(configuration);
        public const string constraint = nameof(constraint);
        public const string contents = nameof(contents);
        public const string context = nameof(context);
        public const string dialog = nameof(dialog);
        public const string discoveryUrl = nameof(discoveryUrl);
        public const string encoding = nameof(encoding);
        public const string fileNodeId = nameof(fileNodeId);
        public const string monitoredItem = nameof(monitoredItem);
        public const string otherEventTypes = nameof(otherEventTypes);
        public const string times = nameof(times);
        public const string value = nameof(value);
    }

    #endregion
}

/// <summary>
/// The hidden strings the resource class is asked for by id.
/// </summary>
internal sealed partial class ResourceStrings
{
    internal static string Q(int id) => ResourceStringCache.Lookup(id);
    internal static string Get(int id) => ResourceStringCache.Lookup(id);
    internal static string GetString(int id) => ResourceStringCache.Lookup(id);
}
