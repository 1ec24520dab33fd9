/*
 * A generic contract that exposes one read-write Value of type T.
 */
using System.Diagnostics.CodeAnalysis;

namespace Opc.DaldaNix
{
    public interface IOpcData<T>
    {
        #region Propeties
        T Value { get; set; }
        #endregion
    }
}
