using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Marks a property as being ignored for binary serialization.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class OpcDataTypeIgnoreMemberAttribute : Attribute
    {
    }
}
