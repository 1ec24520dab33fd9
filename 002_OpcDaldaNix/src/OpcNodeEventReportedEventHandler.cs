using System;
namespace Opc.DaldaNix
{
    /// <summary>
    /// Represent the method that will handle the <see cref="OpcNode.NodeEventReported"/>
    /// event.
    /// </summary>
    public delegate void OpcNodeEventReportedEventHandler(Object sender, OpcNodeEventReportedEventArgs e);
}
