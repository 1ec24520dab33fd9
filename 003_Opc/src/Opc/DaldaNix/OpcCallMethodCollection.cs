namespace Opc.DaldaNix;

using Opc.Ua;

using System.Collections.ObjectModel;

/// <summary>
/// Provides a collection of <see cref="OpcCallMethod"/> objects.
/// </summary>
public class OpcCallMethodCollection : Collection<OpcCallMethod>
{
    #region Constructors

    /// <summary>
    /// Initializes a new collection of method calls.
    /// </summary>
    public OpcCallMethodCollection()
    {
    }

    internal OpcCallMethodCollection(CallMethodRequestCollection list)
    {
        Guard.ThrowIfNullDeep(list, nameof(list), false);

        foreach (CallMethodRequest callMethodRequest in list)
        {
            // Each request becomes its own wrapper, keeping the source order.
            this.Add(new OpcCallMethod(callMethodRequest));
        }
    }
    #endregion Constructors
}
