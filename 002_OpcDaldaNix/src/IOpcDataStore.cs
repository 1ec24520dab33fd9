using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the store of the field values of a data object.
    /// </summary>
    public interface IOpcDataStore
    {
    }
}
