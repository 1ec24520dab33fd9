using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Marks the constructor that creates an event object from its data store.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
    internal sealed class OpcConstructorAttribute : Attribute
    {
    }
}
