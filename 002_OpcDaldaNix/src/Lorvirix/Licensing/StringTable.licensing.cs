// Stand-in of the OPC UA stack, written from this project's callers: the project also names its
// string-id lookup StringTable, so the stack's table forwards those lookups.
namespace Opc.Ua
{
    public partial class StringTable
    {
        internal static string Lookup(int id) => ResourceStringCache.Lookup(id);
        internal static string a(int id) => ResourceStringCache.Lookup(id);
        internal static string Get(int id) => ResourceStringCache.Lookup(id);
    }
}
