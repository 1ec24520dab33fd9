using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Marks the constructor that binds a data or event object to its data store.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
    internal sealed class BindingAttribute : Attribute
    {
    }
}
