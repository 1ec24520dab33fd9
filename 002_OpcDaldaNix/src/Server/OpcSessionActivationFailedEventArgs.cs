using System;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides the data of the event raised when the activation of a session fails.
    /// </summary>
    public class OpcSessionActivationFailedEventArgs : EventArgs
    {
    }
}
