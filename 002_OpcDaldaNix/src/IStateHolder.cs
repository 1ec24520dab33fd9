using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a node that holds a node state of the type <typeparamref name="T"/>
    /// (the same as <see cref="IOpcNodeContainer{T}"/>).
    /// </summary>
    /// <typeparam name="T">The type of the node state.</typeparam>
    public interface IStateHolder<T> : IOpcNodeContainer<T>
        where T : Opc.Ua.NodeState
    {
    }
}
