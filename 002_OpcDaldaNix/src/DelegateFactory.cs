/*
 * Builds typed delegates to methods found by reflection. Each public creator checks its arguments,
 * derives a parameter type list from the delegate's Invoke signature through GetTypeParameters,
 * looks up a method by name and those exact types, and returns null when none matches. Static and
 * extension lookups bind without a target, while instance lookups bind to the given object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

internal static partial class DelegateFactory
{
    public static TDelegate CreateStaticDelegate<TDelegate>(
        Type type,
        string methodName)
        where TDelegate : Delegate
    {
        ArgumentGuard.NotNull(type, nameof(type));
        ArgumentGuard.NotNullOrEmpty(methodName, nameof(methodName));

        const BindingFlags flags =
            BindingFlags.NonPublic |
            BindingFlags.Public |
            BindingFlags.Static;

        var reference =
            from input in GetTypeParameters<TDelegate>()
            select input;

        // Only the name and parameter types decide the match, so the delegate's return type plays
        // no part in finding the method.
        var method = type.GetMethod(methodName, flags, null,
            reference.ToArray(), null);

        if (method == null)
            return null;

        return CreateDelegate<TDelegate>(method);
    }

    public static TDelegate CreateInstanceDelegate<TDelegate>(
        object target, 
        string methodName)
        where TDelegate : Delegate
    {
        ArgumentGuard.NotNull(target, nameof(target));
        ArgumentGuard.NotNullOrEmpty(methodName, nameof(methodName));
        
        const BindingFlags flags =
            BindingFlags.NonPublic |
            BindingFlags.Public |
            BindingFlags.Instance;

        var reference =
            from input in GetTypeParameters<TDelegate>()
            select input;

        // The search runs on the runtime type of the target, not on a declared type.
        var method = target.GetType().GetMethod(methodName, flags, null,
            reference.ToArray(), null);

        if (method == null)
            return null;

        return CreateDelegate<TDelegate>(target, method);
    }

    public static TDelegate CreateExtensionDelegate<TDelegate>(string methodName)
        where TDelegate : Delegate
    {
        ArgumentGuard.NotNullOrEmpty(methodName, nameof(methodName));
        
        const BindingFlags flags = 
            BindingFlags.NonPublic | 
            BindingFlags.Public    |
            BindingFlags.Instance;

        var typeParameters = GetTypeParameters<TDelegate>();

        // With no parameter there is no type to search, so this case throws instead of returning
        // null.
        if (!typeParameters.Any())
        {
            throw new ArgumentException(
                $"The delegate '{typeof(TDelegate)}' must at least have " +
                $"one parameter defined.");
        }

        // For Action<Foo, int>, Foo is the type searched and only int forms the signature, so a
        // Foo method taking one int is matched.
        var reference =
            from input in typeParameters.Skip(1)
            select input;
        
        var method = typeParameters
            .First()
            .GetMethod(methodName, flags, null,
                reference.ToArray(), null);

        if (method == null)
            return null;

        return CreateDelegate<TDelegate>(method);
    }

    internal static TDelegate CreateDelegate<TDelegate>(MethodInfo method)
        where TDelegate : Delegate
    {
        ArgumentGuard.NotNull(method, nameof(method));

        return CreateDelegate<TDelegate>(null, method);
    }

    /// <summary>
    /// Returns Invoke's parameter types in declaration order. For Func&lt;int, string, bool&gt;
    /// this gives int, string, and the return type is left out.
    /// </summary>
    private static IEnumerable<Type> GetTypeParameters<TDelegate>()
        where TDelegate : Delegate
    {
        const string InvokeMethodName = "Invoke";
         
        return 
            from parameter in typeof(TDelegate).GetMethod(InvokeMethodName).GetParameters()
            select new
            {
                Parameter = parameter,
                ParameterType = parameter.ParameterType,
            }
            into reference
            select
                reference.ParameterType;
    }
}
