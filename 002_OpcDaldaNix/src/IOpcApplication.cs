namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an application that hosts OPC UA components.
    /// </summary>
    public interface IOpcApplication
    {
    }
}
