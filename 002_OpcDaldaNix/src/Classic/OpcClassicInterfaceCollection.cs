using System.Collections.ObjectModel;

namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// Represents a collection of <see cref="OpcClassicInterface"/> objects.
    /// </summary>
    public class OpcClassicInterfaceCollection : Collection<OpcClassicInterface>
    {
    }
}
