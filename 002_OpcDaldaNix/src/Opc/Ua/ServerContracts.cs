using System;
using System.Xml.Serialization;
using Opc.Ua;

namespace Opc.Ua
{
    /// <summary>
    /// Defines when a condition is retained.
    /// </summary>
    internal enum ConditionRetainPolicy
    {
        /// <summary>
        /// Values are explicit, so reordering members keeps each number. Renumbering changes the
        /// meaning of existing numeric settings.
        /// </summary>
        Manual = 0,
        EnabledOnly = 1,
        ActiveOnly = 2,
        ActiveOrUnacknowledged = 3,
        ActiveOrUnconfirmed = 4,
    }

    /// <summary>
    /// Supplies the transition mappings, transition table, state table and element namespace that
    /// describe a finite state machine.
    /// </summary>
    internal interface IStateMachineProvider
    {
        uint[,] GetTransitionMappings();

        FiniteStateMachineState.ElementInfo[] GetTransitionTable();

        FiniteStateMachineState.ElementInfo[] GetStateTable();

        string GetElementNamespaceUri();
    }

    /// <summary>
    /// Both the open and the close report take globalChannelId, which lets a close event be matched
    /// to its open event.
    /// </summary>
    internal interface IAuditEventCallback
    {
        void ReportAuditOpenSecureChannelEvent(string globalChannelId, EndpointDescription endpointDescription, OpenSecureChannelRequest request, System.Security.Cryptography.X509Certificates.X509Certificate2 clientCertificate, Exception exception);

        /// <summary>
        /// Reports the result of a close secure channel operation.
        /// </summary>
        /// <param name="globalChannelId">The global channel id.</param>
        /// <param name="exception">The exception.</param>
        void ReportAuditCloseSecureChannelEvent(string globalChannelId, Exception exception);
    }

    /// <summary>
    /// This has the same shape as INodeExecutableProvider but covers the user executable attribute.
    /// Because value is passed by ref, Read fills it in place, and the ServiceResult carries the
    /// outcome.
    /// </summary>
    internal interface INodeUserExecutableProvider
    {
        /// <summary>
        /// Gets the current value for the executable user attribute of the node
        /// </summary>
        /// <param name="context">The system context.</param>
        /// <param name="node">The node for which the executable attribute should be read</param>
        /// <param name="value">The current value of executable atttribute</param>

        ServiceResult Read(ISystemContext context, NodeState node, ref bool value);

        /// <summary>
        /// Sets the new value for the user executable attribute of the node
        /// </summary>
        /// <param name="context">The system context.</param>
        /// <param name="node">The node for which the user executable attribute should be written</param>
        /// <param name="value">The new value of the user executable atttribute</param>

        ServiceResult Write(ISystemContext context, NodeState node, ref bool value);
    }

    /// <summary>
    /// Counterpart to INodeUserExecutableProvider for the plain executable attribute. It has an
    /// identical signature, so the two are told apart only by interface.
    /// </summary>
    internal interface INodeExecutableProvider
    {
        /// <summary>
        /// Gets the current value for the executable attribute of the node
        /// </summary>
        /// <param name="context">The system context.</param>
        /// <param name="node">The node for which the executable attribute should be read</param>
        /// <param name="value">The current value of executable atttribute</param>

        ServiceResult Read(ISystemContext context, NodeState node, ref bool value);

        /// <summary>
        /// Sets the new value for the executable attribute of the node
        /// </summary>
        /// <param name="context">The system context.</param>
        /// <param name="node">The node for which the executable attribute should be written</param>
        /// <param name="value">The new value of the user executable atttribute</param>

        ServiceResult Write(ISystemContext context, NodeState node, ref bool value);
    }

    /// <summary>
    /// Receives a context when node changes that were not otherwise handled are to be reported.
    /// </summary>
    internal interface INodeChangeObserver
    {
        /// <summary>
        /// Subscribe to event store to get unhandled changes to the nodes which have been subscribed through subscribe for data change
        /// </summary>
        void NotifyUnhandledChanges(ISystemContext context);
    }

    /// <summary>
    /// Model-level and attribute-level changes are reported through separate calls with the same
    /// context.
    /// </summary>
    internal interface INodeModelChangeObserver
    {
        /// <summary>
        /// Reports the changes to a node model
        /// </summary>
        void ReportChanges(ISystemContext context);

        /// <summary>
        /// Reports the changes to a node attribute
        /// </summary>
        void ReportAttributeChanges(ISystemContext context);
    }
}

namespace Opc.Ua.Server
{
    /// <summary>
    /// The result of queueing a value.
    /// </summary>
    public enum QueueResult
    {
        /// <summary>
        /// The queue is not enabled.
        /// </summary>
        Disabled,
        /// <summary>
        /// The value is not queued because it was a duplicate of the previous value.
        /// </summary>
        Duplicate,
        /// <summary>
        /// The value is not queued because the server wants to throttle notifications.
        /// </summary>
        Overflow,
        /// <summary>
        /// The value is not queued because the queue wirh the first or last value.
        /// </summary>
        Discarded,
        /// <summary>
        /// The value is queued.
        /// </summary>
        Enqueued,
    }
}
