/*
 * Defines three namespace scopes numbered 0 to 2, with Shared as the default value.
 */
namespace Opc.DaldaNix
{
    public enum OpcNamespaceScope
    {
        Shared = 0,

        Application = 1,

        Independent = 2,
    }
}
