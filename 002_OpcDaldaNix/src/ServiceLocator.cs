/// <summary>
/// Gets the service of the type named that an object provides (the object itself when it is one).
/// </summary>
internal static class ServiceLocator
{
    public static T Resolve<T>(object provider) where T : class => provider as T;
}
