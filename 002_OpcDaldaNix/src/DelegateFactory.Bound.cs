using System;
using System.Reflection;

internal static partial class DelegateFactory
{
    /// <summary>
    /// Creates a delegate of the method bound to the target; a null target leaves it unbound.
    /// </summary>
    internal static TDelegate CreateDelegate<TDelegate>(object target, MethodInfo method)
        where TDelegate : Delegate
    {
        return (TDelegate)Delegate.CreateDelegate(typeof(TDelegate), target, method);
    }

    internal static TDelegate CreateBoundDelegate<TDelegate>(object target, MethodInfo method)
        where TDelegate : Delegate
    {
        return CreateDelegate<TDelegate>(target, method);
    }
}
