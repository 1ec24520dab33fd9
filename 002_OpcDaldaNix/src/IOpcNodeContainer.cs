using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an object that wraps a node state of the OPC UA stack of the type <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">The type of the wrapped node state.</typeparam>
    public interface IOpcNodeContainer<T> : IOpcContainer<T>
        where T : Opc.Ua.NodeState
    {
    }
}
