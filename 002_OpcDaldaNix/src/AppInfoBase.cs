/*
 * Supplies application identity by taking product name, version and location from the entry
 * assembly's metadata, or the calling assembly's when no entry assembly exists, and falling back
 * to the host-level values from the base class when that metadata is missing.
 */
using System;
using System.IO;
using System.Reflection;

abstract class AppInfoBase : HostInfoBase {
    readonly AssemblyInfo assemblyInfo;
    readonly ApplicationConfig settings;

    protected AppInfoBase() {
        var assembly = Assembly.GetEntryAssembly();
        if (assembly == null)
            assembly = Assembly.GetCallingAssembly();
        // When neither assembly is found, assemblyInfo stays null, so GetLocation, GetProductName
        // and GetVersion use the base values.
        if (assembly != null)
            assemblyInfo = new AssemblyInfo(assembly);
    }

    public static new AppInfoBase Current() => HostInfoBase.GetCurrent() as AppInfoBase;
    public static ApplicationConfig CurrentSettings() => (HostInfoBase.GetInstance() as AppInfoBase)?.GetSettings();

    public override string GetLocation() {
        var path = StringExtensions.TrimToNull(base.GetLocation());
        // The assembly's file path is used only when the base location comes back null after
        // trimming.
        if (path == null && assemblyInfo != null) {
            path = Path.GetFullPath(assemblyInfo.GetAssembly().Location);
        }
        return path;
    }

    public override string GetProductName() => assemblyInfo?.GetProduct() ?? base.GetProductName();
    public virtual ApplicationConfig GetSettings() => settings;
    public override string GetDescription() => assemblyInfo.GetDescription() ?? base.GetDescription();
    public override Version GetVersion() => assemblyInfo?.GetVersion() ?? base.GetVersion();
}
