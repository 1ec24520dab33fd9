/*
 * Declares node callbacks that return an OpcStatusCode, taking a node context and up to two
 * contravariant arguments.
 */
namespace Opc.DaldaNix
{
    public delegate OpcStatusCode OpcNodeFunc<T>(OpcNodeContext<T> context) where T : OpcNode;

    public delegate OpcStatusCode OpcNodeFunc<T, in T1>(OpcNodeContext<T> context, T1 arg) where T : OpcNode;

    public delegate OpcStatusCode OpcNodeFunc<T, in T1, in T2>(OpcNodeContext<T> context, T1 arg1, T2 arg2) where T : OpcNode;
}
