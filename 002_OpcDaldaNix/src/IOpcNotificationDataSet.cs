using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a set of notifications of a subscription.
    /// </summary>
    public interface IOpcNotificationDataSet
    {
    }
}
