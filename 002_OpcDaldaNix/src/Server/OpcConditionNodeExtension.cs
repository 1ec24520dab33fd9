/*
 * Extension methods that let server code drive the state of condition, alarm and dialog nodes
 * through the wrapped OPC UA stack objects. Every method takes the same path: reject a null node
 * or context, throw InvalidOperationException when IsApplied returns false, unwrap the node into
 * the stack state type it needs, and call that state's setter with the unwrapped context. A stack
 * ServiceResultException is rethrown as an OpcException built from it, and any other exception as
 * an OpcException with a Bad status, so callers see one exception type from the setter call. The
 * shorter ChangeComment and ChangeShelving overloads fill in defaults and forward to the full
 * versions.
 */
using System;

using Opc.Ua;

namespace Opc.DaldaNix.Server
{
    public static class OpcConditionNodeExtension
    {
        /// <summary>
        /// Works on the DialogConditionState of the node; RespondDialog below sets a response on
        /// the same state type.
        /// </summary>
        public static void ActivateDialog(this OpcDialogConditionNode conditionNode, OpcContext context)
        {
            ArgumentValidator.ThrowIfNull(conditionNode, nameof(conditionNode), false);
            ArgumentValidator.ThrowIfNull(context, nameof(context), false);
            // Checked after the null checks, so a null node fails in the validator before
            // IsApplied is ever called on it.
            if (!conditionNode.IsApplied())
            {
                throw new InvalidOperationException(
                    nameof(ActivateDialog) + " method is not supported for " +
                    nameof(OpcConditionNodeType.Condition) + ". Only for " +
                    nameof(OpcConditionNodeType.Dialog) + " is this " +
                    "method supported.");
            }

            // The cast runs outside the try, so a node that does not implement this container
            // interface raises InvalidCastException directly instead of an OpcException. If
            // unwrapping yields null, the call below raises NullReferenceException, which the
            // general catch turns into a Bad OpcException.
            var node = ContainerUnwrapper.ContentOrDefault((IOpcContainer<DialogConditionState>)conditionNode);

            try
            {
                // The stack setter takes the stack system context, so the wrapper context is
                // unwrapped as well as the node.
                node.Activate(ContainerUnwrapper.ContentOrDefault(context));
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                // Building the OpcException from the ServiceResultException keeps the stack's own
                // status; this clause must stay before the general catch, or the compiler rejects
                // it as unreachable.
                throw new OpcException(context, exception);
            }
            catch (Exception exception)
            {
                // Any other failure, including argument errors thrown by the stack setter, is
                // reported under the generic Bad status with the original exception passed along.
                throw new OpcException(context, OpcStatusCode.Bad, exception);
            }
        }

        public static void ChangeComment(this OpcConditionNode conditionNode, OpcContext context, OpcText value)
        {
            // The null-conditional chain yields a null user id when the context or its identity is
            // missing; a null context is then rejected by the full overload, so only a missing
            // identity or display name reaches the stack as a null id.
            ChangeComment(conditionNode, context, value, context?.Identity?.DisplayName);
        }

        /// <summary>
        /// Full overload, for callers that record a user id other than the display name of the
        /// context's identity.
        /// </summary>
        public static void ChangeComment(
            this OpcConditionNode conditionNode,
            OpcContext            context,
            OpcText               value,
            string                clientUserId)
        {
            ArgumentValidator.ThrowIfNull(conditionNode, nameof(conditionNode), false);
            ArgumentValidator.ThrowIfNull(context, nameof(context), false);
            if (!conditionNode.IsApplied())
            {
                throw new InvalidOperationException(
                    nameof(ChangeComment) + " method is not supported for " +
                    nameof(OpcConditionNodeType.Condition) + ". Only for " +
                    nameof(OpcConditionNodeType.Dialog) + " is this " +
                    "method supported.");
            }

            var node = ContainerUnwrapper.ContentOrDefault((IOpcContainer<ConditionState>)conditionNode);

            try
            {
                // The OpcText is converted to the stack's LocalizedText before being stored
                // together with the client user id.
                node.SetComment(ContainerUnwrapper.ContentOrDefault(context), (LocalizedText)value, clientUserId);
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                throw new OpcException(context, exception);
            }
            catch (Exception exception)
            {
                throw new OpcException(context, OpcStatusCode.Bad, exception);
            }
        }

        /// <summary>
        /// Needs the acknowledgeable state type, so it accepts OpcAcknowledgeableConditionNode
        /// rather than the base condition node.
        /// </summary>
        public static void ChangeIsAcked(
            this OpcAcknowledgeableConditionNode conditionNode,
            OpcContext                           context,
            bool                                 value)
        {
            ArgumentValidator.ThrowIfNull(conditionNode, nameof(conditionNode), false);
            ArgumentValidator.ThrowIfNull(context, nameof(context), false);
            if (!conditionNode.IsApplied())
            {
                throw new InvalidOperationException(
                    nameof(ChangeIsAcked) + " method is not supported for " +
                    nameof(OpcConditionNodeType.Condition) + ". Only for " +
                    nameof(OpcConditionNodeType.Dialog) + " is this " +
                    "method supported.");
            }

            var node = ContainerUnwrapper.ContentOrDefault((IOpcContainer<AcknowledgeableConditionState>)conditionNode);

            try
            {
                node.SetAcknowledgedState(ContainerUnwrapper.ContentOrDefault(context), value);
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                throw new OpcException(context, exception);
            }
            catch (Exception exception)
            {
                throw new OpcException(context, OpcStatusCode.Bad, exception);
            }
        }

        /// <summary>
        /// Alarm-level setters (active, suppressed, shelving) need AlarmConditionState, so they
        /// accept OpcAlarmConditionNode rather than the base condition node.
        /// </summary>
        public static void ChangeIsActive(
            this OpcAlarmConditionNode conditionNode,
            OpcContext                 context,
            bool                       value)
        {
            ArgumentValidator.ThrowIfNull(conditionNode, nameof(conditionNode), false);
            ArgumentValidator.ThrowIfNull(context, nameof(context), false);
            if (!conditionNode.IsApplied())
            {
                throw new InvalidOperationException(
                    nameof(ChangeIsActive) + " method is not supported for " +
                    nameof(OpcConditionNodeType.Condition) + ". Only for " +
                    nameof(OpcConditionNodeType.Alarm) + " is this " +
                    "method supported.");
            }

            var node = ContainerUnwrapper.ContentOrDefault((IOpcContainer<AlarmConditionState>)conditionNode);

            try
            {
                node.SetActiveState(ContainerUnwrapper.ContentOrDefault(context), value);
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                throw new OpcException(context, exception);
            }
            catch (Exception exception)
            {
                throw new OpcException(context, OpcStatusCode.Bad, exception);
            }
        }

        /// <summary>
        /// Shares the acknowledgeable state type with ChangeIsAcked; only the stack setter that is
        /// called differs.
        /// </summary>
        public static void ChangeIsConfirmed(
            this OpcAcknowledgeableConditionNode conditionNode,
            OpcContext                           context,
            bool                                 value)
        {
            ArgumentValidator.ThrowIfNull(conditionNode, nameof(conditionNode), false);
            ArgumentValidator.ThrowIfNull(context, nameof(context), false);
            if (!conditionNode.IsApplied())
            {
                throw new InvalidOperationException(
                    nameof(ChangeIsConfirmed) + " method is not supported for " +
                    nameof(OpcConditionNodeType.Condition) + ". Only for " +
                    nameof(OpcConditionNodeType.Dialog) + " is this " +
                    "method supported.");
            }

            var node = ContainerUnwrapper.ContentOrDefault((IOpcContainer<AcknowledgeableConditionState>)conditionNode);

            try
            {
                node.SetConfirmedState(ContainerUnwrapper.ContentOrDefault(context), value);
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                throw new OpcException(context, exception);
            }
            catch (Exception exception)
            {
                throw new OpcException(context, OpcStatusCode.Bad, exception);
            }
        }

        /// <summary>
        /// Uses the base ConditionState, so any condition node wrapper can be enabled or disabled
        /// this way.
        /// </summary>
        public static void ChangeIsEnabled(
            this OpcConditionNode conditionNode,
            OpcContext            context,
            bool                  value)
        {
            ArgumentValidator.ThrowIfNull(conditionNode, nameof(conditionNode), false);
            ArgumentValidator.ThrowIfNull(context, nameof(context), false);
            if (!conditionNode.IsApplied())
            {
                throw new InvalidOperationException(
                    nameof(ChangeIsEnabled) + " method is not supported for " +
                    nameof(OpcConditionNodeType.Condition) + ". Only for " +
                    nameof(OpcConditionNodeType.Dialog) + " is this " +
                    "method supported.");
            }

            var node = ContainerUnwrapper.ContentOrDefault((IOpcContainer<ConditionState>)conditionNode);

            try
            {
                node.SetEnableState(ContainerUnwrapper.ContentOrDefault(context), value);
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                throw new OpcException(context, exception);
            }
            catch (Exception exception)
            {
                throw new OpcException(context, OpcStatusCode.Bad, exception);
            }
        }

        public static void ChangeIsSuppressed(
            this OpcAlarmConditionNode conditionNode,
            OpcContext                 context,
            bool                       value)
        {
            ArgumentValidator.ThrowIfNull(conditionNode, nameof(conditionNode), false);
            ArgumentValidator.ThrowIfNull(context, nameof(context), false);
            if (!conditionNode.IsApplied())
            {
                throw new InvalidOperationException(
                    nameof(ChangeIsSuppressed) + " method is not supported for " +
                    nameof(OpcConditionNodeType.Condition) + ". Only for " +
                    nameof(OpcConditionNodeType.Alarm) + " is this " +
                    "method supported.");
            }

            var node = ContainerUnwrapper.ContentOrDefault((IOpcContainer<AlarmConditionState>)conditionNode);

            try
            {
                node.SetSuppressedState(ContainerUnwrapper.ContentOrDefault(context), value);
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                throw new OpcException(context, exception);
            }
            catch (Exception exception)
            {
                throw new OpcException(context, OpcStatusCode.Bad, exception);
            }
        }

        /// <summary>
        /// Exclusive limit alarm overload: the requested state is passed on without masking.
        /// </summary>
        public static void ChangeLimitState(
            this OpcExclusiveLimitAlarmNode conditionNode,
            OpcContext                      context,
            OpcLimitAlarmStates             value)
        {
            ArgumentValidator.ThrowIfNull(conditionNode, nameof(conditionNode), false);
            ArgumentValidator.ThrowIfNull(context, nameof(context), false);
            if (!conditionNode.IsApplied())
            {
                throw new InvalidOperationException(
                    nameof(ChangeLimitState) + " method is not supported for " +
                    nameof(OpcConditionNodeType.Condition) + ". Only for " +
                    nameof(OpcConditionNodeType.Alarm) + " is this " +
                    "method supported.");
            }

            var node = ContainerUnwrapper.ContentOrDefault((IOpcContainer<ExclusiveLimitAlarmState>)conditionNode);

            try
            {
                // The enum cast keeps the numeric value, so each OpcLimitAlarmStates value must
                // equal the LimitAlarmStates value of the same meaning.
                node.SetLimitState(ContainerUnwrapper.ContentOrDefault(context), (LimitAlarmStates)value);
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                throw new OpcException(context, exception);
            }
            catch (Exception exception)
            {
                throw new OpcException(context, OpcStatusCode.Bad, exception);
            }
        }

        /// <summary>
        /// Non-exclusive overload; unlike the exclusive one it filters the request against the
        /// node's supported limits.
        /// </summary>
        public static void ChangeLimitState(
            this OpcNonExclusiveLimitAlarmNode conditionNode,
            OpcContext                         context,
            OpcLimitAlarmStates                value)
        {
            ArgumentValidator.ThrowIfNull(conditionNode, nameof(conditionNode), false);
            ArgumentValidator.ThrowIfNull(context, nameof(context), false);
            if (!conditionNode.IsApplied())
            {
                throw new InvalidOperationException(
                    nameof(ChangeLimitState) + " method is not supported for " +
                    nameof(OpcConditionNodeType.Condition) + ". Only for " +
                    nameof(OpcConditionNodeType.Alarm) + " is this " +
                    "method supported.");
            }

            var node = ContainerUnwrapper.ContentOrDefault((IOpcContainer<NonExclusiveLimitAlarmState>)conditionNode);

            try
            {
                // Masking with SupportedLimits clears every requested bit the node does not
                // support: asking for limits A and B on a node that supports only A sets just A,
                // and asking only for unsupported limits passes no bits at all. Being inside the
                // try, a failing SupportedLimits getter is also reported as an OpcException.
                value &= conditionNode.SupportedLimits;
                node.SetLimitState(ContainerUnwrapper.ContentOrDefault(context), (LimitAlarmStates)value);
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                throw new OpcException(context, exception);
            }
            catch (Exception exception)
            {
                throw new OpcException(context, OpcStatusCode.Bad, exception);
            }
        }

        /// <summary>
        /// Works on the base ConditionState, so severity can be set on any condition node wrapper.
        /// </summary>
        public static void ChangeSeverity(
            this OpcConditionNode conditionNode,
            OpcContext            context,
            OpcEventSeverity      value)
        {
            ArgumentValidator.ThrowIfNull(conditionNode, nameof(conditionNode), false);
            ArgumentValidator.ThrowIfNull(context, nameof(context), false);
            if (!conditionNode.IsApplied())
            {
                throw new InvalidOperationException(
                    nameof(ChangeSeverity) + " method is not supported for " +
                    nameof(OpcConditionNodeType.Condition) + ". Only for " +
                    nameof(OpcConditionNodeType.Dialog) + " is this " +
                    "method supported.");
            }

            var node = ContainerUnwrapper.ContentOrDefault((IOpcContainer<ConditionState>)conditionNode);

            try
            {
                // Like the limit cast, this keeps the numeric severity unchanged.
                node.SetSeverity(ContainerUnwrapper.ContentOrDefault(context), (EventSeverity)value);
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                throw new OpcException(context, exception);
            }
            catch (Exception exception)
            {
                throw new OpcException(context, OpcStatusCode.Bad, exception);
            }
        }

        public static void ChangeShelving(
            this OpcAlarmConditionNode conditionNode,
            OpcContext                 context,
            bool                       shelved)
        {
            // Shortcut that forwards with oneShot set to false.
            ChangeShelving(conditionNode, context, shelved, false);
        }

        public static void ChangeShelving(
            this OpcAlarmConditionNode conditionNode,
            OpcContext                 context,
            bool                       shelved,
            bool                       oneShot)
        {
            // Forwards a zero shelving time.
            ChangeShelving(conditionNode, context, shelved, oneShot, TimeSpan.Zero);
        }

        /// <summary>
        /// Full shelving overload; the other two forward here with their defaults.
        /// </summary>
        public static void ChangeShelving(
            this OpcAlarmConditionNode conditionNode,
            OpcContext                 context,
            bool                       shelved,
            bool                       oneShot,
            TimeSpan                   shelvingTime)
        {
            ArgumentValidator.ThrowIfNull(conditionNode, nameof(conditionNode), false);
            ArgumentValidator.ThrowIfNull(context, nameof(context), false);
            if (!conditionNode.IsApplied())
            {
                throw new InvalidOperationException(
                    nameof(ChangeShelving) + " method is not supported for " +
                    nameof(OpcConditionNodeType.Condition) + ". Only for " +
                    nameof(OpcConditionNodeType.Alarm) + " is this " +
                    "method supported.");
            }

            var node = ContainerUnwrapper.ContentOrDefault((IOpcContainer<AlarmConditionState>)conditionNode);

            try
            {
                // The stack takes the shelving time as milliseconds in a double, so
                // TimeSpan.FromMinutes(2) arrives as 120000.0 and the TimeSpan.Zero default as 0.
                node.SetShelvingState(ContainerUnwrapper.ContentOrDefault(context), shelved, oneShot, shelvingTime.TotalMilliseconds);
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                throw new OpcException(context, exception);
            }
            catch (Exception exception)
            {
                throw new OpcException(context, OpcStatusCode.Bad, exception);
            }
        }

        /// <summary>
        /// The response is passed on unchanged; no range check against the dialog's options is made
        /// here.
        /// </summary>
        public static void RespondDialog(
            this OpcDialogConditionNode conditionNode,
            OpcContext                  context,
            int                         response)
        {
            ArgumentValidator.ThrowIfNull(conditionNode, nameof(conditionNode), false);
            ArgumentValidator.ThrowIfNull(context, nameof(context), false);
            if (!conditionNode.IsApplied())
            {
                throw new InvalidOperationException(
                    nameof(RespondDialog) + " method is not supported for " +
                    nameof(OpcConditionNodeType.Condition) + ". Only for " +
                    nameof(OpcConditionNodeType.Dialog) + " is this " +
                    "method supported.");
            }

            var node = ContainerUnwrapper.ContentOrDefault((IOpcContainer<DialogConditionState>)conditionNode);

            try
            {
                node.SetResponse(ContainerUnwrapper.ContentOrDefault(context), response);
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                throw new OpcException(context, exception);
            }
            catch (Exception exception)
            {
                throw new OpcException(context, OpcStatusCode.Bad, exception);
            }
        }
    }
}
