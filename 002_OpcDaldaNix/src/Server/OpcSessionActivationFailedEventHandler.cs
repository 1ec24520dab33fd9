using System;
namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represent the method that will handle the
    /// <see cref="OpcSession.SessionActivationFailed"/> event.
    /// </summary>
    public delegate void OpcSessionActivationFailedEventHandler(
        Object sender, OpcSessionActivationFailedEventArgs e);
}
