using System;

namespace Android.Runtime
{
    /// <summary>
    /// A linker hint only: marks code that must be kept when the assembly is linked.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    internal sealed class PreserveAttribute : Attribute
    {
    }
}
