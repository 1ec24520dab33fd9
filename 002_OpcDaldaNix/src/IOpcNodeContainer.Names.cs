namespace Opc.DaldaNix
{
    // The pieces of the node classes name the node containers under these names too; each is the same
    // as IOpcNodeContainer<T>.

    /// <summary>
    /// The same as <see cref="IOpcNodeContainer{T}"/>.
    /// </summary>
    public interface INodeHolder<T> : IOpcNodeContainer<T>
        where T : Opc.Ua.NodeState
    {
    }

    /// <summary>
    /// The same as <see cref="IOpcNodeContainer{T}"/>.
    /// </summary>
    public interface INodeStateHolder<T> : IOpcNodeContainer<T>
        where T : Opc.Ua.NodeState
    {
    }

    /// <summary>
    /// The same as <see cref="IOpcNodeContainer{T}"/>.
    /// </summary>
    public interface IOpcStateReadable<T> : IOpcNodeContainer<T>
        where T : Opc.Ua.NodeState
    {
    }

    /// <summary>
    /// The same as <see cref="IOpcNodeContainer{T}"/>.
    /// </summary>
    public interface IOpcUaWrapper<T> : IOpcNodeContainer<T>
        where T : Opc.Ua.NodeState
    {
    }
}
