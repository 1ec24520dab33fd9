using System.Runtime.CompilerServices;

using Opc.DaldaNix.Classic;

/// <summary>
/// Starts the OPC Classic wrapper a client connects through (see
/// <see cref="OpcClassicManager.CreateWrapper"/>) and stops it again when its monitor is disposed.
/// </summary>
internal static class EndpointDiscoveryFactory
{
    private static readonly ConditionalWeakTable<ExceptionMonitor, OpcClassicWrapper> wrappers
            = new ConditionalWeakTable<ExceptionMonitor, OpcClassicWrapper>();

    /// <summary>
    /// Starts the wrapper the setup describes and returns the monitor of its address.
    /// </summary>
    internal static ExceptionMonitor Create(OpcClassicWrapperSetup setup)
    {
        var wrapper = OpcClassicManager.CreateWrapper(setup);
        var monitor = new ExceptionMonitor(wrapper.Address);

        wrapper.Exception += (sender, e) => monitor.RaiseFirstChance(e.Exception);
        wrappers.Add(monitor, wrapper);

        return monitor;
    }

    /// <summary>
    /// Stops the wrapper of the monitor.
    /// </summary>
    internal static void a(ExceptionMonitor monitor)
    {
        if (wrappers.TryGetValue(monitor, out var wrapper)) {
            wrappers.Remove(monitor);
            wrapper.Dispose();
        }
    }
}
