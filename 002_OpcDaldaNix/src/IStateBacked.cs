using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a node that is backed by a node state of the type <typeparamref name="T"/>
    /// (the same as <see cref="IStateHolder{T}"/>).
    /// </summary>
    /// <typeparam name="T">The type of the node state.</typeparam>
    public interface IStateBacked<T> : IStateHolder<T>
        where T : Opc.Ua.NodeState
    {
    }
}
