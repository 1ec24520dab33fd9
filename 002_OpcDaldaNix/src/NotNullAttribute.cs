using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Marks a parameter that must not be <c>null</c>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed class NotNullAttribute : Attribute
    {
    }
}
