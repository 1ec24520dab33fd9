/*
 * Declares void node callbacks taking a node context plus zero, one or two contravariant extra
 * arguments.
 */
namespace Opc.DaldaNix
{
    public delegate void OpcNodeAction<T>(OpcNodeContext<T> context) where T : OpcNode;

    public delegate void OpcNodeAction<T, in T1>(OpcNodeContext<T> context, T1 arg) where T : OpcNode;

    public delegate void OpcNodeAction<T, in T1, in T2>(OpcNodeContext<T> context, T1 arg1, T2 arg2) where T : OpcNode;
}
