using System.Collections.ObjectModel;

namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// Represents a collection of <see cref="OpcClassicApplicationDescription"/> objects.
    /// </summary>
    public class OpcClassicApplicationDescriptionCollection : Collection<OpcClassicApplicationDescription>
    {
    }
}
