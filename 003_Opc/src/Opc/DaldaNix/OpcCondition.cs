using System;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an alarm and condition notification for an <see cref="OpcEventType.Condition"/> event.
    /// </summary>
    /// <seealso cref="OpcEvent" />
    /// <seealso href="https://reference.opcfoundation.org/v104/Core/docs/Part9/5.5/"/>
    public class OpcCondition : OpcEvent
    {
        /// <preserve />
        [Android.Runtime.Preserve]
        public OpcCondition(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore)
        {
        }

        /// <summary>
        /// Gets the identifier of the branch that is associated with the condition state.
        /// <para>
        /// As part of the handling of alarms, a unique branch of the ConditionType instance may be created to save a new event state and track
        /// acknowledgement and confirmation. The first time each Condition instance generates an event 'branch' it is pushed onto the Leaf EventType.
        /// It is not returned to the Server unless the value (as returned by <B>EvaluateEventAttributeOperand()</B>) for the BranchId Property is
        /// not equal to Null. If a branch specific event is not also a Confirm event, the branch shall be deleted after it has been Acknowledged and either
        /// Confirmed or new ConditionRefresh completes, and a new event is issued to the Event Monitored Item (that is, the last Event or a current
        /// branch Event is not held in the Event Queue). The Server shall send Event Notifications related to this deletion.
        /// </para>
        /// </summary>
        public OpcNodeId BranchId => DataStore.Get<OpcNodeId>(nameof(BranchId));

        /// <summary>
        /// Gets the identifier of the client user that issued the method that set the condition state to its current value.
        /// </summary>
        public String ClientUserId => DataStore.Get<String>(nameof(ClientUserId));

        /// <summary>
        /// Gets the comment that was issued by the client user when the method was called.
        /// </summary>
        public OpcText Comment => DataStore.Get<OpcText>(nameof(Comment));

        /// <summary>
        /// Gets the identifier for the condition classification of this notification.
        /// </summary>
        public OpcNodeId ConditionClassId => DataStore.Get<OpcNodeId>(nameof(ConditionClassId));

        /// <summary>
        /// Gets the condition classification of this notification.
        /// </summary>
        public OpcText ConditionClassName => DataStore.Get<OpcText>(nameof(ConditionClassName));

        /// <summary>
        /// Gets the identifier of the <see cref="OpcCondition"/>. This identifier is not used when issuing method calls.
        /// The <see cref="OpcCondition.BranchId"/> is used to identify the Condition object specific state and its history.
        /// </summary>
        public String ConditionName => DataStore.Get<String>(nameof(ConditionName));

        /// <summary>
        /// Gets a value indicating whether the <see cref="OpcCondition"/> is enabled.
        /// If it is disabled, it indicates that the condition is not interested in any input data and
        /// that it sets its <see cref="OpcCondition.Quality"/> to BadOutOfService.
        /// <para>If <c>true</c> indicates that the condition is enabled; otherwise, <c>false</c>.</para>
        /// </summary>
        public Boolean IsEnabled => DataStore.Get<Boolean>(OpcAttribute.Value, (OpcName)"EnabledState", (OpcName)"Id");

        /// <summary>
        /// Gets a value indicating whether the <see cref="OpcCondition"/> is retained.
        /// This indicates that the condition is in an interesting state.
        /// Alarm conditions that are not retained may be hidden from operators.
        /// <para>
        /// If <c>true</c> indicates that the condition is retained; otherwise, <c>false</c>.
        /// If a condition is not retained, it still exists as an object in the address space, but has no value as an <see cref="OpcCondition"/>.
        /// It should not get returned in queries. This may result in subsequent state transitions reported being sent with the "Retain" property set to true.
        /// Only conditions that are considered interesting are retained.
        /// That means if transitions to disabled happen during a time of no interest, the "Retain" property will be false.
        /// </para>
        /// </summary>
        public Boolean IsRetained => DataStore.Get<Boolean>("Retain");

        /// <summary>
        /// Gets a value indicating the last severity the condition was reported at.
        /// This is used to indicate to the operator that there is an unacknowledged active state.
        /// </summary>
        public OpcEventSeverity LastSeverity => (OpcEventSeverity)DataStore.Get<UInt16>(nameof(LastSeverity));

        /// <summary>
        /// Gets a value indicating the quality of the data.
        /// <para>
        /// Indicates whether the <see cref="OpcCondition"/> is currently able to process data because of
        /// subsystem/component (if any) it may depend on, and whether the values provided are valid.
        /// If the value of the quality for a <see cref="OpcCondition"/>
        /// instance is not Good then all the other Condition variables should be ignored.
        /// </para>
        /// </summary>
        public OpcStatus Quality => DataStore.Get<OpcStatus>(nameof(Quality));
    }
}
