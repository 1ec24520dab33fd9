/*
 * Holds descriptive data about an application: product name, application name and kind, discovery
 * and endpoint URIs, version, a license-info value and an untyped tag. Each value is reached
 * through a pair of same-named methods, a parameterless getter and a one-argument setter. The
 * static FromEntryAssembly factory fills only the product name and version from attributes on the
 * process's entry assembly. Every other field keeps its default until a setter is called.
 */
using System;
using System.Reflection;


internal sealed class ApplicationInfo
{
    private object tag;
    private LicenseInfo session;
    private string productName;
    private string applicationName;
    private ApplicationType2 applicationKind;
    private Uri discoveryUrl;
    private Uri endpointUrl;
    private Version version;

    public ApplicationInfo()
    {
    }

    public object Tag() => this.tag;

    public void Tag(object value) => this.tag = value;

    public LicenseInfo Session() => this.session;

    public void Session(LicenseInfo value) => this.session = value;

    public string ProductName() => this.productName;

    public void ProductName(string value) => this.productName = value;

    public string ApplicationName() => this.applicationName;

    public void ApplicationName(string value) => this.applicationName = value;

    public ApplicationType2 ApplicationKind() => this.applicationKind;

    public void ApplicationKind(ApplicationType2 value) => this.applicationKind = value;

    public Uri DiscoveryUrl() => this.discoveryUrl;

    public void DiscoveryUrl(Uri value) => this.discoveryUrl = value;

    public Uri EndpointUrl() => this.endpointUrl;

    public void EndpointUrl(Uri value) => this.endpointUrl = value;

    public Version Version() => this.version;

    public void Version(Version value) => this.version = value;

    /// <summary>
    /// Reads attributes of the assembly that started the process, not the assembly this class is
    /// compiled into.
    /// </summary>
    public static ApplicationInfo FromEntryAssembly()
    {
        ApplicationInfo info = new ApplicationInfo();
        Assembly entryAssembly = Assembly.GetEntryAssembly();
        AssemblyProductAttribute productAttribute = entryAssembly.GetCustomAttribute<AssemblyProductAttribute>();
        // With no AssemblyProduct attribute the name falls back to the current value, which on
        // this fresh instance is null.
        info.ProductName(productAttribute?.Product ?? info.ProductName());
        AssemblyFileVersionAttribute fileVersionAttribute = entryAssembly.GetCustomAttribute<AssemblyFileVersionAttribute>();
        if (fileVersionAttribute != null && !string.IsNullOrEmpty(fileVersionAttribute.Version))
            info.Version(new Version(fileVersionAttribute.Version));
        return info;
    }
}
