namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a base reference type as defined in the OPC UA protocol.
    /// </summary>
    public partial class OpcReference :
        IOpcContainer<Opc.Ua.IReference>,
        IOpcContainer,
        IOpcNodeReferenceAware
    {
    }
}
