using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Marks the constructor of an event class that creates the event from a read-only node data store.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
    internal sealed class DataStoreConstructorAttribute : Attribute
    {
    }
}
