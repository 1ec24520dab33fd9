/// <summary>
/// Names the assembly's root namespace, under which its resources are found.
/// </summary>
internal static class AssemblyProvider
{
    public static string GetAssembly() => ProductNames.GetNamespaceName();

    public static string b() => ProductNames.GetNamespaceName();
}
