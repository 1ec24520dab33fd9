// A bare [Preserve] names this attribute wherever it stands.
global using PreserveAttribute = System.Reflection.PreserveAttribute;

namespace System.Reflection
{
    /// <summary>
    /// Marks code that must keep its names and metadata when the assembly is processed.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    internal sealed class PreserveAttribute : Attribute
    {
    }
}
