/*
 * Reference direction between nodes. ParentToChild is zero, so it is the default.
 */
namespace Opc.DaldaNix
{
    public enum OpcReferenceDirection
    {
        ParentToChild = 0,
        ChildToParent = 1,
    }
}
