using System.Collections.ObjectModel;

namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// Represents a collection of <see cref="OpcClassicEndpointDescription"/> objects.
    /// </summary>
    public class OpcClassicEndpointDescriptionCollection : Collection<OpcClassicEndpointDescription>
    {
    }
}
