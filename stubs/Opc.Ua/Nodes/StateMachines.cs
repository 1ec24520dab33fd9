// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source):
// state variables, transition variables and state machines.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua
{
    #region State and transition variables
    /// <summary>A variable naming the current state of a state machine.</summary>
    public partial class StateVariableState : BaseDataVariableState<LocalizedText>
    {
        public StateVariableState(NodeState parent) : base(parent)
        {
        }

        public new static NodeState Construct(NodeState parent) => new StateVariableState(parent);

        public PropertyState Id { get => GetChild<PropertyState>(); set => SetChild(value); }
        public PropertyState<QualifiedName> Name { get => GetChild<PropertyState<QualifiedName>>(); set => SetChild(value); }
        public PropertyState<uint> Number { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public PropertyState<LocalizedText> EffectiveDisplayName { get => GetChild<PropertyState<LocalizedText>>(); set => SetChild(value); }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.StateVariableType;

        protected override void Initialize(ISystemContext context)
        {
            if (Id == null) Id = new PropertyState(this);
            base.Initialize(context);
        }
    }

    /// <summary>A state variable of a finite state machine; its id is the node id of the state.</summary>
    public partial class FiniteStateVariableState : StateVariableState
    {
        public FiniteStateVariableState(NodeState parent) : base(parent)
        {
        }

        public new PropertyState<NodeId> Id { get => GetChild<PropertyState<NodeId>>(); set => SetChild(value); }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.FiniteStateVariableType;

        protected override void Initialize(ISystemContext context)
        {
            if (Id == null) Id = new PropertyState<NodeId>(this);
            base.Initialize(context);
        }
    }

    /// <summary>A variable naming the last transition of a state machine.</summary>
    public partial class TransitionVariableState : BaseDataVariableState<LocalizedText>
    {
        public TransitionVariableState(NodeState parent) : base(parent)
        {
        }

        public PropertyState Id { get => GetChild<PropertyState>(); set => SetChild(value); }
        public PropertyState<QualifiedName> Name { get => GetChild<PropertyState<QualifiedName>>(); set => SetChild(value); }
        public PropertyState<uint> Number { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public PropertyState<DateTime> TransitionTime { get => GetChild<PropertyState<DateTime>>(); set => SetChild(value); }
        public PropertyState<DateTime> EffectiveTransitionTime { get => GetChild<PropertyState<DateTime>>(); set => SetChild(value); }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.TransitionVariableType;

        protected override void Initialize(ISystemContext context)
        {
            if (Id == null) Id = new PropertyState(this);
            base.Initialize(context);
        }
    }

    /// <summary>A transition variable of a finite state machine.</summary>
    public partial class FiniteTransitionVariableState : TransitionVariableState
    {
        public FiniteTransitionVariableState(NodeState parent) : base(parent)
        {
        }

        public new PropertyState<NodeId> Id { get => GetChild<PropertyState<NodeId>>(); set => SetChild(value); }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.FiniteTransitionVariableType;

        protected override void Initialize(ISystemContext context)
        {
            if (Id == null) Id = new PropertyState<NodeId>(this);
            base.Initialize(context);
        }
    }

    /// <summary>A two-state variable (true or false state with a name for each).</summary>
    public partial class TwoStateVariableState : StateVariableState
    {
        public TwoStateVariableState(NodeState parent) : base(parent)
        {
        }

        public new PropertyState<bool> Id { get => GetChild<PropertyState<bool>>(); set => SetChild(value); }
        public PropertyState<DateTime> TransitionTime { get => GetChild<PropertyState<DateTime>>(); set => SetChild(value); }
        public PropertyState<DateTime> EffectiveTransitionTime { get => GetChild<PropertyState<DateTime>>(); set => SetChild(value); }
        public PropertyState<LocalizedText> TrueState { get => GetChild<PropertyState<LocalizedText>>(); set => SetChild(value); }
        public PropertyState<LocalizedText> FalseState { get => GetChild<PropertyState<LocalizedText>>(); set => SetChild(value); }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => VariableTypeIds.TwoStateVariableType;

        protected override void Initialize(ISystemContext context)
        {
            if (Id == null) Id = new PropertyState<bool>(this);
            base.Initialize(context);
        }

        /// <summary>Sets the state: the id, the name of the state as value and the transition time when it changed.</summary>
        public void SetState(ISystemContext context, bool state, string trueName, string falseName)
        {
            if (Id == null) Id = new PropertyState<bool>(this);
            var changed = Id.Value != state || base.Value == null;
            Id.Value = state;
            Value = state ? TrueState?.Value ?? new LocalizedText(trueName) : FalseState?.Value ?? new LocalizedText(falseName);

            if (changed && TransitionTime != null)
            {
                TransitionTime.Value = DateTime.UtcNow;
            }
        }
    }
    #endregion

    #region State machines
    /// <summary>A state machine: its current state and last transition.</summary>
    public partial class StateMachineState : BaseObjectState
    {
        public StateMachineState(NodeState parent) : base(parent)
        {
        }

        public StateVariableState CurrentState { get => GetChild<StateVariableState>(); set => SetChild(value); }
        public TransitionVariableState LastTransition { get => GetChild<TransitionVariableState>(); set => SetChild(value); }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.StateMachineType;

        protected override void Initialize(ISystemContext context)
        {
            if (CurrentState == null) CurrentState = new StateVariableState(this);
            base.Initialize(context);
        }
    }

    /// <summary>A state machine with a fixed set of states and transitions.</summary>
    public partial class FiniteStateMachineState : StateMachineState
    {
        public FiniteStateMachineState(NodeState parent) : base(parent)
        {
        }

        public new FiniteStateVariableState CurrentState { get => GetChild<FiniteStateVariableState>(nameof(CurrentState)); set => SetChild(value, nameof(CurrentState)); }
        public new FiniteTransitionVariableState LastTransition { get => GetChild<FiniteTransitionVariableState>(nameof(LastTransition)); set => SetChild(value, nameof(LastTransition)); }
        public PropertyState<NodeId[]> AvailableStates { get => GetChild<PropertyState<NodeId[]>>(); set => SetChild(value); }
        public PropertyState<NodeId[]> AvailableTransitions { get => GetChild<PropertyState<NodeId[]>>(); set => SetChild(value); }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.FiniteStateMachineType;

        protected override void Initialize(ISystemContext context)
        {
            if (CurrentState == null) CurrentState = new FiniteStateVariableState(this);
            base.Initialize(context);
            // the current state gets its Id (and the rest of its children) before the machine is put in a state.
            if (!CurrentState.Initialized) CurrentState.Create(context, null, CurrentState.BrowseName, null, false);
        }

        /// <summary>A state or transition: its id, browse name and number.</summary>
        public partial class ElementInfo
        {
            public ElementInfo(uint id, string name, uint number)
            {
                Id = id;
                Name = name;
                Number = number;
            }

            public uint Id { get; }
            public string Name { get; }
            public uint Number { get; }
        }

        /// <summary>The states of the machine (none for a machine whose states are not known in advance).</summary>
        protected virtual ElementInfo[] StateTable => new ElementInfo[0];

        /// <summary>Moves the machine to the state with the id given (a node id of the standard namespace).</summary>
        public void SetState(ISystemContext context, uint newState)
        {
            var state = StateTable.FirstOrDefault(s => s.Id == newState);
            // This stub passes no transition, so moving the machine by a state id never changes
            // LastTransition. In the stack, the finite state machines also keep a table of
            // transitions between their states, and this overload records the matching transition
            // in LastTransition.
            SetState(context, new NodeId(newState), new QualifiedName(state?.Name ?? newState.ToString()), state?.Number ?? newState, null, null);
        }

        /// <summary>Moves the machine to a state (and names the transition, when given).</summary>
        public void SetState(ISystemContext context, NodeId stateId, QualifiedName stateName, uint stateNumber, NodeId transitionId, QualifiedName transitionName)
        {
            var current = CurrentState;

            if (current != null)
            {
                current.Value = new LocalizedText(stateName?.Name);
                if (current.Id != null) current.Id.Value = stateId;
                if (current.Name != null) current.Name.Value = stateName;
                if (current.Number != null) current.Number.Value = stateNumber;
            }

            var last = LastTransition;

            if (last != null && transitionName != null)
            {
                last.Value = new LocalizedText(transitionName.Name);
                if (last.Id != null) last.Id.Value = transitionId;
                if (last.Name != null) last.Name.Value = transitionName;
                if (last.TransitionTime != null) last.TransitionTime.Value = DateTime.UtcNow;
            }

            // the machine's variables tell their observers (and those who monitor them) of the new state.
            ClearChangeMasks(context, true);
        }
    }

    /// <summary>The state machine of an exclusive limit alarm (HighHigh, High, Low, LowLow).</summary>
    public partial class ExclusiveLimitStateMachineState : FiniteStateMachineState
    {
        public ExclusiveLimitStateMachineState(NodeState parent) : base(parent)
        {
        }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.ExclusiveLimitStateMachineType;

        protected override ElementInfo[] StateTable => new[]
        {
            new ElementInfo(9329, "HighHigh", 9329), new ElementInfo(9331, "High", 9331),
            new ElementInfo(9333, "Low", 9333), new ElementInfo(9335, "LowLow", 9335)
        };
    }

    /// <summary>The shelving state machine of an alarm.</summary>
    public partial class ShelvedStateMachineState : FiniteStateMachineState
    {
        public ShelvedStateMachineState(NodeState parent) : base(parent)
        {
        }

        public PropertyState<double> UnshelveTime { get => GetChild<PropertyState<double>>(); set => SetChild(value); }
        public TimedShelveMethodState TimedShelve { get => GetChild<TimedShelveMethodState>(); set => SetChild(value); }
        public MethodState Unshelve { get => GetChild<MethodState>(); set => SetChild(value); }
        public MethodState OneShotShelve { get => GetChild<MethodState>(); set => SetChild(value); }

        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.ShelvedStateMachineType;

        protected override ElementInfo[] StateTable => new[]
        {
            new ElementInfo(2930, "Unshelved", 2930), new ElementInfo(2932, "TimedShelved", 2932), new ElementInfo(2933, "OneShotShelved", 2933)
        };

        protected override void Initialize(ISystemContext context)
        {
            if (UnshelveTime == null) UnshelveTime = new PropertyState<double>(this);
            if (TimedShelve == null) TimedShelve = new TimedShelveMethodState(this);
            if (Unshelve == null) Unshelve = new MethodState(this);
            if (OneShotShelve == null) OneShotShelve = new MethodState(this);
            base.Initialize(context);
        }
    }
    #endregion
}
