namespace Opc.DaldaNix;

using System;

/// <summary>
/// Provides global settings for the OPC UA client in terms of automatically
/// performed tasks.
/// </summary>
public static class OpcAutomatism
{
    /// <summary>
    /// Gets or sets a flag that indicates whether all OPC UA string identifiers should always be parsed 
    /// for any non-standard characters to increase compatibility with old OPC UA Servers.
    /// </summary>
    /// <value>
    /// <see langword="true"/> to always parse OPC UA string identifiers; otherwise;
    /// <see langword="false"/>. The default is <see langword="false"/>.
    /// </value>
    public static Boolean AlwaysParseStringIdentifiers { get; set; }

    /// <summary>
    /// Gets or sets a value that indicates whether the client will try to explicitly determine
    /// the data type of a value or write the value as extension object.
    /// </summary>
    /// <value>
    /// <see langword="true"/> to enable dynamic OPC UA type determination; otherwise;
    /// <see langword="false"/>. The default is <see langword="false"/>.
    /// </value>
    public static Boolean UseDynamic { get; set; }

    /// <summary>
    /// Gets or sets a value that indicates whether the client will dynamically register complex data
    /// types for various operations like read or write when needed.
    /// </summary>
    /// <value>
    /// <see langword="true"/> to enable dynamic OPC UA type registration; otherwise;
    /// <see langword="false"/>. The default is <see langword="true"/>.
    /// </value>
    public static Boolean UseDynamicTypeRegistration { get; set; } = true;
}
