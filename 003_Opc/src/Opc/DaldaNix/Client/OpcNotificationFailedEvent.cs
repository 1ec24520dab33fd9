using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents the method that will handle the event.
    /// </summary>
    public delegate void OpcNotificationFailedEventHandler(Object sender, OpcNotificationFailedEventArgs e);
}
