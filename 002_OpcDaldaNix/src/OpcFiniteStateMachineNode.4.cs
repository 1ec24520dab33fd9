/*
 * Builds the state and transition nodes of a finite state machine from attributes declared on its
 * type, taken either from enum types or from individual state and transition attributes. Each
 * generator creates one node per entry, using the next id from the namespace, records it in the
 * state or transition tables keyed by its number, and yields it. Because these methods are
 * iterators, nodes are created and registered only as the caller enumerates them, so the ids
 * follow enumeration order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [OpcNodeType(2771u)]
    public partial class OpcFiniteStateMachineNode : OpcStateMachineNode, IOpcStateReadable<FiniteStateMachineState>, IOpcContainer<FiniteStateMachineState>, IOpcContainer
    {
        /// <summary>
        /// Treats consecutive enum members as a chain of transitions, and the transition number is
        /// the value of the source member. For an enum {Idle=1, Run=2, Stop=3} without loop this
        /// yields Idle2Run (1 to 2) and Run2Stop (2 to 3); with IsLoop it also yields Stop2Idle (3
        /// to 1).
        /// </summary>
        private IEnumerable<OpcTransitionNode> InitializeStateMachineTransitions(OpcStateMachineTransitionsAttribute transitionsAttribute)
        {
            var manager = this.Namespace;

            Type statesType = transitionsAttribute.StatesType;
            bool isTransitionStream = transitionsAttribute.IsLoop;
            // Names and values line up by index, both in the order Enum sorts them by value.
            string[] transitionStateNames = Enum.GetNames(statesType);
            Array transitionStateValues = Enum.GetValues(statesType);
            // A loop needs one transition per member, including the wrap back to the first, while
            // a chain leaves the last member without an outgoing transition. An empty enum gives
            // an end of -1 or 0, so no transitions are made.
            int transitionEnd = isTransitionStream
                ? transitionStateNames.Length
                : transitionStateNames.Length - 1;

            for (int transitionIndex = 0; transitionIndex < transitionEnd; transitionIndex++)
            {
                UInt32 transitionReferenceTypeNumber = Convert.ToUInt32(transitionStateValues.GetValue(transitionIndex));

                this.VerifyReferenceType(transitionReferenceTypeNumber);

                string transitionReferenceName = null;
                uint transitionIndexFrom = 0,
                    transitionIndexTo = 0;

                // Every member but the last points to its successor; the last member is reached
                // only in a loop and points back to the first.
                if (transitionIndex < transitionStateNames.Length - 1)
                {
                    transitionIndexFrom = Convert.ToUInt32(transitionStateValues.GetValue(transitionIndex));
                    transitionIndexTo = Convert.ToUInt32(transitionStateValues.GetValue(transitionIndex + 1));

                    transitionReferenceName = $"{transitionStateNames[transitionIndex]}2{transitionStateNames[transitionIndex + 1]}";
                }
                else
                {
                    transitionIndexFrom = Convert.ToUInt32(transitionStateValues.GetValue(transitionIndex));
                    transitionIndexTo = Convert.ToUInt32(transitionStateValues.GetValue(0));

                    transitionReferenceName = $"{transitionStateNames[transitionIndex]}2{transitionStateNames[0]}";
                }

                OpcTransitionNode transitionReference = new OpcTransitionNode(this, (OpcName)transitionReferenceName, manager.GetNextId(), transitionReferenceTypeNumber);

                // Both tables use the transition number as key, so a transition node and its
                // from/to pair can be found together.
                this.transitionNodes.Add(transitionReferenceTypeNumber, transitionReference);
                this.transitionStateRanges.Add(transitionReferenceTypeNumber, new ValueTuple<uint, uint>(transitionIndexFrom, transitionIndexTo));

                yield return transitionReference;
            } // FOREACH
        }

        private IEnumerable<OpcTransitionNode> InitializeStateMachineTransitions(IEnumerable<OpcStateMachineTransitionAttribute> transitionAttributes)
        {
            // When every attribute carries a number, transitions are processed in number order;
            // otherwise they stay in declared order after being passed to
            // InitializeStateMachineTransitionsAttribute.
            if (transitionAttributes.All(t => t.Number != null))
                transitionAttributes = transitionAttributes.OrderBy(t => t.Number.Value);
            else this.InitializeStateMachineTransitionsAttribute(transitionAttributes);

            uint transitionTypeNumber = 1u;

            var manager = this.Namespace;

            foreach (OpcStateMachineTransitionAttribute transitionAttribute in transitionAttributes)
            {
                uint? transitionNumber = transitionAttribute.Number;
                // Unnumbered transitions get 1, 2, 3 and so on from a counter that advances only
                // for them; numbered ones go through VerifyReferenceType instead.
                if (transitionNumber == null)
                    transitionNumber = transitionTypeNumber++;
                else this.VerifyReferenceType(transitionNumber.Value);

                // From and To are converted to unsigned state numbers and each is passed to
                // VerifyReferenceState.
                UInt32 transitionIndexFrom = Convert.ToUInt32(transitionAttribute.From);
                this.VerifyReferenceState(transitionIndexFrom);

                UInt32 transitionIndexTo = Convert.ToUInt32(transitionAttribute.To);
                this.VerifyReferenceState(transitionIndexTo);

                string transitionFromName = transitionAttribute.FromName;
                string transitionToName = transitionAttribute.ToName;

                // The name joins the two state names with a 2, as in Idle2Run.
                string transitionReferenceName = $"{transitionFromName}2{transitionToName}";

                OpcTransitionNode transitionReference = new OpcTransitionNode(this, (OpcName)transitionReferenceName, manager.GetNextId(), transitionNumber.Value);

                this.transitionNodes.Add(transitionNumber.Value, transitionReference);
                this.transitionStateRanges.Add(transitionNumber.Value, new ValueTuple<uint, uint>(transitionIndexFrom, transitionIndexTo));

                yield return transitionReference;
            }
        }

        private IEnumerable<OpcStateNode> InitializeStateMachineStates()
        {
            Type type = this.GetType();
            var manager = this.Namespace;

            IEnumerable<OpcStateMachineStateAttribute> stateDeclarations = type.GetCustomAttributes<OpcStateMachineStateAttribute>();
            OpcStateMachineStatesAttribute statesAttribute = type.GetCustomAttribute<OpcStateMachineStatesAttribute>();

            // Individual state attributes take precedence over a states enum; if the type has
            // neither, no states are yielded.
            if (stateDeclarations.Any())
            {
                foreach (OpcStateMachineStateAttribute stateDeclaration in stateDeclarations)
                {
                    string stateName = stateDeclaration.Name;
                    UInt32 stateIndex = stateDeclaration.Number;

                    this.VerifyStateNumber(stateIndex);

                    OpcStateNode stateReference = new OpcStateNode(this, (OpcName)stateName, manager.GetNextId(), stateIndex);
                    this.stateNodes.Add(stateIndex, stateReference);

                    yield return stateReference;
                }
            }
            else if (statesAttribute != null)
            {
                Type stateListType = statesAttribute.StatesType;

                string[] stateNames = Enum.GetNames(stateListType);
                Array stateIndexes = Enum.GetValues(stateListType);

                for (int stateIndex = 0; stateIndex < stateNames.Length; stateIndex++)
                {
                    string stateName = stateNames[stateIndex];
                    // The enum value, not its position in the enum, becomes the state number.
                    UInt32 stateIndexValue = Convert.ToUInt32(stateIndexes.GetValue(stateIndex));

                    this.VerifyStateNumber(stateIndexValue);

                    OpcStateNode stateReference = new OpcStateNode(this, (OpcName)stateName, manager.GetNextId(), stateIndexValue);
                    this.stateNodes.Add(stateIndexValue, stateReference);

                    yield return stateReference;
                } // FOREACH
            }
        }
    }
}
