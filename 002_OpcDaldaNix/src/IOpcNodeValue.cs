using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the value of a node.
    /// </summary>
    public interface IOpcNodeValue : IOpcNodeAttribute
    {
    }
}
