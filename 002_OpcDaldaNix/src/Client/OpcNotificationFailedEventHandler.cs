using System;
namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represent the method that will handle the <see cref="OpcSubscription.NotificationFailed"/>
    /// event when OPC notification failed.
    /// </summary>
    public delegate void OpcNotificationFailedEventHandler(
        Object sender, OpcNotificationFailedEventArgs e);
}
