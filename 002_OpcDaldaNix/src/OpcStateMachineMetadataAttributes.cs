using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Defines the initial state of a UA finite state machine.
    /// Apply this attribute to an enumeration that represents the state numbers of a UA finite state machine.
    /// </summary>
    /// <example>
    /// <para>
    /// The following code example shows how to declare state numbers of a UA finite state machine.
    /// The first defined state is the default or <em>initial</em> state and the last is the terminal
    /// state that terminates the execution loop.
    /// </para>
    /// <code lang="cs">
    ///    <![CDATA[
    ///    // Define state numbers of a UA finite state machine from 1 to 5.
    ///    // The default attributes OpcStateMachineInitialState and OpcStateMachineTerminalState
    ///    // define the initial state and the terminal state.
    ///    [OpcStateMachineStates(typeof(TrafficLightStates))]
    ///    [OpcStateMachineInitialState(TrafficLightStates.Red)]
    ///    [OpcStateMachineTerminalState(TrafficLightStates.Disabled)]
    ///    enum TrafficLightStates
    ///    {
    ///        Red = 1,
    ///        YellowAndRed,
    ///        Green,
    ///        Yellow,
    ///        Disabled
    ///    };
    ///    // Declare state names of a deterministic finite state machine from 0 to 4.
    ///    // The default attributes OpcStateMachineInitialState and OpcStateMachineTerminalState
    ///    // define the initial state and the terminal state.
    ///    [OpcStateMachineStates(typeof(TrafficLightStates))]
    ///    [OpcStateMachineState(0, "Red")]
    ///    [OpcStateMachineState(1, "YellowAndRed")]
    ///    [OpcStateMachineState(2, "Green")]
    ///    [OpcStateMachineState(3, "Yellow")]
    ///    [OpcStateMachineState(4, "Disabled")]
    ///    [OpcStateMachineInitialState(TrafficLightStates.Red)]
    ///    [OpcStateMachineTerminalState(TrafficLightStates.Disabled)]
    ///    enum TrafficLightStates
    ///    {
    ///        Red,
    ///        YellowAndRed,
    ///        Green,
    ///        Yellow,
    ///        Disabled
    ///    };
    ///    ]]>
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class OpcStateMachineInitialStateAttribute : Attribute
    {
        /// <summary>
        /// Held as object rather than a typed enum value, so nothing here checks that the value
        /// belongs to the type named by OpcStateMachineStatesAttribute; any value, including null,
        /// is stored as given.
        /// </summary>
        private readonly object _state;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStateMachineInitialStateAttribute"/> class,
        /// using the specified state.
        /// </summary>
        /// <param name="state">The state number of the initial state.</param>
        public OpcStateMachineInitialStateAttribute(object state)
        {
            // No null or type check is made, so a mismatched or null initial state is only seen by
            // whatever code later reads State.
            _state = state;
        }

        /// <summary>
        /// Gets the state number of the defined initial state.
        /// </summary>
        /// <value>
        /// The state number of the defined initial state.
        /// </value>
        public object State => _state;
    }

    /// <summary>
    /// Assigns a state number to a state of an UA finite state machine.
    /// Use this attribute to update the state number of a single state or
    /// to define a state at all.
    /// </summary>
    /// <example>
    /// <para>
    /// The following code example shows how to declare state names of a deterministic finite state machine.
    /// The first defined state ("Red") is the default or <em>initial</em> state and the last is the terminal
    /// state ("Disabled") that terminates the execution loop.
    /// </para>
    /// <code lang="cs">
    ///    <![CDATA[
    ///    // Declare state names of a deterministic finite state machine from 0 to 4.
    ///    // The default attributes OpcStateMachineInitialState and OpcStateMachineTerminalState
    ///    // define the initial state and the terminal state.
    ///    [OpcStateMachineStates(typeof(TrafficLightState))]
    ///    [OpcStateMachineState(0, "Red")]
    ///    [OpcStateMachineState(1, "YellowAndRed")]
    ///    [OpcStateMachineState(2, "Green")]
    ///    [OpcStateMachineState(3, "Yellow")]
    ///    [OpcStateMachineState(4, "Disabled")]
    ///    enum TrafficLightStates
    ///    {
    ///        Red,
    ///        YellowAndRed,
    ///        Green,
    ///        Yellow,
    ///        Disabled
    ///    };
    ///    ]]>
    /// </code>
    /// </example>
    /// <remarks>
    /// If an enumeration type is not decorated with this attribute then the underlying enumeration values
    /// are used as state numbers. This behavior can provoke a problem when enumeration values are not located
    /// in a consecutive order or numbers are shifted. Therefore, ensure a fixed state number by apply this
    /// attribute and also <see cref="OpcStateMachineStateAttribute"/>.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class OpcStateMachineStateAttribute : Attribute
    {
        /// <summary>
        /// The name is kept apart from the number so that renaming an enum member does not change
        /// the state name, and moving its value does not change the state number.
        /// </summary>
        private readonly string _name;
        /// <summary>
        /// Held as uint, so a state number can never be negative and can reach the full 32-bit
        /// range.
        /// </summary>
        private readonly uint _number;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStateMachineStateAttribute"/> class,
        /// using the specified state number and state name.
        /// </summary>
        /// <param name="number">The state number of the state.</param>
        /// <param name="name">The state name of the state.</param>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="name" /> is <c>null</c>.
        /// </exception>
        public OpcStateMachineStateAttribute(uint number, string name)
        {
            // Only the name is checked; the number is a value type and any uint, including zero,
            // is accepted.
            name.AssertNotNull(nameof(name));

            // Duplicate numbers across several attributes on one type are not rejected here, since
            // each attribute instance only sees its own arguments.
            _number = number;
            _name = name;
        }

        /// <summary>
        /// Gets the name of this state.
        /// </summary>
        /// <value>
        /// The name of this state.
        /// </value>
        public string Name => _name;

        /// <summary>
        /// Gets the state number of this state.
        /// </summary>
        /// <value>
        /// The state number of this state.
        /// </value>
        public uint Number => _number;
    }

    /// <summary>
    /// Defines the supported states by a UA finite state machine.
    /// Apply this attribute to a type that represents the state numbers of a UA finite state machine.
    /// The defined type should be an <see langword="enum"/> type to ensure complete type safety.
    /// </summary>
    /// <example>
    /// <para>
    /// The following code example shows how to declare state numbers of a UA finite state machine.
    /// The first defined state is the default or <em>initial</em> state and the last is the terminal
    /// state that terminates the execution loop.
    /// </para>
    /// <code lang="cs">
    ///    <![CDATA[
    ///    // Define state numbers of a UA finite state machine from 1 to 5.
    ///    // The default attributes OpcStateMachineInitialState and OpcStateMachineTerminalState
    ///    // define the initial state and the terminal state.
    ///    [OpcStateMachineStates(typeof(TrafficLightStates))]
    ///    [OpcStateMachineInitialState(TrafficLightStates.Red)]
    ///    [OpcStateMachineTerminalState(TrafficLightStates.Disabled)]
    ///    enum TrafficLightStates
    ///    {
    ///        Red = 1,
    ///        YellowAndRed,
    ///        Green,
    ///        Yellow,
    ///        Disabled
    ///    };
    ///    ]]>
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Class)]
    public class OpcStateMachineStatesAttribute : Attribute
    {
        /// <summary>
        /// Set only after the enum check passes, so a constructed attribute always holds a non-null
        /// enumeration type.
        /// </summary>
        private readonly Type _statesType;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStateMachineStatesAttribute"/> class,
        /// using the specified type <see cref="System.Type"/> that represents the state numbers
        /// of a UA finite state machine.
        /// </summary>
        /// <param name="statesType">The type <see cref="System.Type"/> that represents the state numbers
        /// of a UA finite state machine.</param>
        /// <exception cref="ArgumentException">
        ///     <paramref name="statesType" /> is not an enumeration type type.</exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="statesType" /> is <c>null</c>.
        /// </exception>
        public OpcStateMachineStatesAttribute(Type statesType)
        {
            // ensureNotEmpty is turned off because a Type has no empty state to test; only null is
            // rejected.
            statesType.AssertNotNull(nameof(statesType), ensureNotEmpty: false);

            // A type of states must be an enumeration type.
            if (!statesType.IsEnum)
            {
                // Thrown while the attribute is built, so a non-enum states type fails when the
                // attribute is read through reflection, not when the decorated type is compiled.
                throw new ArgumentException(
                    $"Value must be an enumeration type.",
                    nameof(statesType));
            }

            // Stored only after validation, which keeps StatesType from ever returning a non-enum
            // type.
            _statesType = statesType;
        }

        /// <summary>
        /// Gets the type <see cref="System.Type"/> of the numbers that specifies the possible states
        /// of a UA finite state machine.
        /// </summary>
        /// <value>
        /// The type <see cref="System.Type"/> of the numbers to identify the possible states of a UA
        /// finite state machine.
        /// </value>
        public Type StatesType => _statesType;
    }

    /// <summary>
    /// Assigns a transition number to a state transition of an UA finite state machine.
    /// Use this attribute to update the transition number of a single transition.
    /// </summary>
    /// <example>
    /// <para>
    /// The following code example shows how to declare state transitions of a deterministic
    /// finite state machine. The flow of states is defined by their underlying enumeration
    /// values.
    /// </para>
    /// <code lang="cs">
    ///    <![CDATA[
    ///    // Declare transitions of the deterministic finite state machine from 0 to 4.
    ///    [OpcStateMachineStates(typeof(TrafficLightStates))]
    ///    [OpcStateMachineTransition(0u, TrafficLightStates.Red, TrafficLightStates.YellowAndRed)]
    ///    [OpcStateMachineTransition(1u, TrafficLightStates.YellowAndRed, TrafficLightStates.Green)]
    ///    [OpcStateMachineTransition(2u, TrafficLightStates.Green, TrafficLightStates.Yellow)]
    ///    [OpcStateMachineTransition(3u, TrafficLightStates.Yellow, TrafficLightStates.Red)]
    ///    [OpcStateMachineTransition(4u, TrafficLightStates.Yellow, TrafficLightStates.Disabled)]
    ///    enum TrafficLightStates
    ///    {
    ///        Red,
    ///        YellowAndRed,
    ///        Green,
    ///        Yellow,
    ///        Disabled
    ///    };
    ///    ]]>
    /// </code>
    /// </example>
    /// <example>
    /// <para>
    /// The following code example shows how to declare state transitions of a deterministic
    /// finite state machine. The flow of states is defined by an explicit type declaration
    /// of the related states.
    /// </para>
    /// <code lang="cs">
    ///    <![CDATA[
    ///    // Declare numbers and transitions of the deterministic finite state machine from 0 to 4.
    ///    [OpcStateMachineStates(typeof(TrafficLightStates))]
    ///    [OpcStateMachineState(0, "Red")]
    ///    [OpcStateMachineState(1, "YellowAndRed")]
    ///    [OpcStateMachineState(2, "Green")]
    ///    [OpcStateMachineState(3, "Yellow")]
    ///    [OpcStateMachineState(4, "Disabled")]
    ///    [OpcStateMachineTransition(0u, "Red", (uint)TrafficLightState.YellowAndRed, "YellowAndRed")]
    ///    [OpcStateMachineTransition(1u, (uint)TrafficLightState.YellowAndRed, "YellowAndRed", (uint)TrafficLightState.Green, "Green")]
    ///    [OpcStateMachineTransition(2u, (uint)TrafficLightState.Green, "Green", (uint)TrafficLightState.Yellow, "Yellow")]
    ///    [OpcStateMachineTransition(3u, (uint)TrafficLightState.Yellow, "Yellow", (uint)TrafficLightState.Red, "Red")]
    ///    [OpcStateMachineTransition(4u, (uint)TrafficLightState.Yellow, "Yellow", (uint)TrafficLightState.Disabled, "Disabled")]
    ///    enum TrafficLightStates
    ///    {
    ///        Red,
    ///        YellowAndRed,
    ///        Green,
    ///        Yellow,
    ///        Disabled
    ///    };
    ///    ]]>
    /// </code>
    /// </example>
    /// <remarks>
    /// A transition defines a tuple of states which are connected by an edge. A directed edge
    /// represents a transition from one state to another. Two states can also be connected
    /// by an undirected edge. We call this a <em>loop transition</em> even thou it is not
    /// a true loop. If no <see cref="OpcStateMachineTransitionsAttribute"/> is declared with
    /// this <see cref="OpcStateMachineTransitionAttribute"/> the direction of a transition
    /// is irrelevant.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class OpcStateMachineTransitionAttribute : Attribute
    {
        /// <summary>
        /// From and To are held as object so that both enum members and plain uint numbers can be
        /// passed through the constructor overloads.
        /// </summary>
        private readonly object _from;
        /// <summary>
        /// The names default to the ToString text of the state values; for an enum member this is
        /// the member name, for a uint it is the decimal digits, so uint 2 with no name gives "2".
        /// </summary>
        private readonly string _fromName;
        /// <summary>
        /// Nullable so that "no transition number given" can be told apart from transition number
        /// zero.
        /// </summary>
        private readonly uint? _number;
        private readonly object _to;
        private readonly string _toName;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStateMachineTransitionAttribute"/> class,
        /// using the specified state numbers of the source and target state.
        /// </summary>
        /// <param name="from">The source state number of a state transition.</param>
        /// <param name="to">The target state number of a state transition.</param>
        public OpcStateMachineTransitionAttribute(object from, object to)
        {
            // Null is allowed for either end; the matching name then stays null as well.
            _from = from;
            // The name is taken before any explicit name from the longer overloads, which then
            // overwrite it only where one was given.
            _fromName = from?.ToString();

            _to = to;
            _toName = to?.ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStateMachineTransitionAttribute"/> class,
        /// using the specified transition number and state numbers of the source and target state.
        /// </summary>
        /// <param name="number">The transition number of a state transition.</param>
        /// <param name="from">The source state number of a state transition.</param>
        /// <param name="to">The target state number of a state transition.</param>
        public OpcStateMachineTransitionAttribute(uint number, object from, object to)
            : this(from, to)
        {
            // Runs after the chained constructor, so Number is set only on this path and stays
            // null for the (from, to) overload.
            _number = number;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStateMachineTransitionAttribute"/> class,
        /// using the specified state numbers and state names of the source and target state.
        /// </summary>
        /// <param name="from">The source state number of a state transition.</param>
        /// <param name="fromName">The source state name of a state transition.</param>
        /// <param name="to">The target state number of a state transition.</param>
        /// <param name="toName">The target state name of a state transition.</param>
        public OpcStateMachineTransitionAttribute(
            uint from,
            string fromName,
            uint to,
            string toName)
            : this(from, to)
        {
            // A null name keeps the ToString default from the chained constructor instead of
            // clearing it; for from = 3 with a null name, FromName stays "3".
            if (fromName != null)
            {
                _fromName = fromName;
            }

            if (toName != null)
            {
                _toName = toName;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStateMachineTransitionAttribute"/> class,
        /// using the specified transition number and state numbers and state names of the source
        /// and target state.
        /// </summary>
        /// <param name="number">The transition number of a state transition.</param>
        /// <param name="from">The source state number of a state transition.</param>
        /// <param name="fromName">The source state name of a state transition.</param>
        /// <param name="to">The target state number of a state transition.</param>
        /// <param name="toName">The target state name of a state transition.</param>
        public OpcStateMachineTransitionAttribute(
            uint number,
            uint from,
            string fromName,
            uint to,
            string toName)
            : this(number, from, to)
        {
            // Same rule as the overload without a number: a null name leaves the numeric text in
            // place, a non-null name, even an empty one, replaces it.
            if (fromName != null)
            {
                _fromName = fromName;
            }

            if (toName != null)
            {
                _toName = toName;
            }
        }

        /// <summary>
        /// Gets the source state number of a state transition.
        /// </summary>
        /// <value>
        /// The source state number of a state transition.
        /// </value>
        public object From => _from;

        /// <summary>
        /// Gets the source state name of a state transition.
        /// </summary>
        /// <value>
        /// The source state name of a state transition.
        /// </value>
        public string FromName => _fromName;

        /// <summary>
        /// Gets the transition number of a state transition.
        /// </summary>
        /// <value>
        /// The transition number of a state transition.
        /// </value>
        public uint? Number => _number;

        /// <summary>
        /// Gets the target state number of a state transition.
        /// </summary>
        /// <value>
        /// The target state number of a state transition.
        /// </value>
        public object To => _to;

        /// <summary>
        /// Gets the target state name of a state transition.
        /// </summary>
        /// <value>
        /// The target state name of a state transition.
        /// </value>
        public string ToName => _toName;
    }

    /// <summary>
    /// Defines the supported state transitions by a UA finite state machine.
    /// Apply this attribute to a type that represents the state numbers of a UA finite state machine.
    /// The defined type should be an <see langword="enum"/> type to ensure complete type safety.
    /// </summary>
    /// <example>
    /// <para>
    /// The following code example shows how to declare state transitions of a deterministic
    /// finite state machine. The flow of states is defined by their underlying enumeration
    /// values.
    /// </para>
    /// <code lang="cs">
    ///    <![CDATA[
    ///    // Declare transitions of the deterministic finite state machine from 0 to 4.
    ///    [OpcStateMachineStates(typeof(TrafficLightStates))]
    ///    [OpcStateMachineTransition(0, TrafficLightStates.Red, TrafficLightStates.YellowAndRed)]
    ///    [OpcStateMachineTransition(1, TrafficLightStates.YellowAndRed, TrafficLightStates.Green)]
    ///    [OpcStateMachineTransition(2, TrafficLightStates.Green, TrafficLightStates.Yellow)]
    ///    [OpcStateMachineTransition(3, TrafficLightStates.Yellow, TrafficLightStates.Red)]
    ///    [OpcStateMachineTransition(4, TrafficLightStates.Yellow, TrafficLightStates.Disabled)]
    ///    enum TrafficLightStates
    ///    {
    ///        Red,
    ///        YellowAndRed,
    ///        Green,
    ///        Yellow,
    ///        Disabled
    ///    };
    ///    ]]>
    /// </code>
    /// </example>
    /// <example>
    /// <para>
    /// The following code example shows how to declare state transitions of a deterministic
    /// finite state machine. The flow of states is defined by an explicit type declaration
    /// of the related states.
    /// </para>
    /// <code lang="cs">
    ///    <![CDATA[
    ///    // Declare numbers and transitions of the deterministic finite state machine from 0 to 4.
    ///    [OpcStateMachineStates(typeof(TrafficLightStates))]
    ///    [OpcStateMachineState(0, "Red")]
    ///    [OpcStateMachineState(1, "YellowAndRed")]
    ///    [OpcStateMachineState(2, "Green")]
    ///    [OpcStateMachineState(3, "Yellow")]
    ///    [OpcStateMachineState(4, "Disabled")]
    ///    [OpcStateMachineTransition(0, 0, "Red", 1, "YellowAndRed")]
    ///    [OpcStateMachineTransition(1, 1, "YellowAndRed", 2, "Green")]
    ///    [OpcStateMachineTransition(2, 2, "Green", 3, "Yellow")]
    ///    [OpcStateMachineTransition(3, 3, "Yellow", 0, "Red")]
    ///    [OpcStateMachineTransition(4, 3, "Yellow", 4, "Disabled")]
    ///    enum TrafficLightStates
    ///    {
    ///        Red,
    ///        YellowAndRed,
    ///        Green,
    ///        Yellow,
    ///        Disabled
    ///    };
    ///    ]]>
    /// </code>
    /// </example>
    /// <remarks>
    /// A transition defines a tuple of states which are connected by an edge. A directed edge
    /// represents a transition from one state to another. Two states can also be connected
    /// by an undirected edge. We call this a <em>loop transition</em> even thou it is not
    /// a true loop. If no <see cref="OpcStateMachineTransitionsAttribute"/> is declared with
    /// this <see cref="OpcStateMachineTransitionAttribute"/> the direction of a transition
    /// is irrelevant.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class)]
    public class OpcStateMachineTransitionsAttribute : Attribute
    {
        /// <summary>
        /// Validated to be an enumeration type in the constructor, so StatesType is never null or a
        /// non-enum type once the attribute exists.
        /// </summary>
        private readonly Type _statesType;
        /// <summary>
        /// Starts false as a plain field default but is set to true by the constructor, so an
        /// attribute built without naming IsLoop always reports true.
        /// </summary>
        private bool _isLoop;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStateMachineTransitionsAttribute"/> class,
        /// using the specified type <see cref="System.Type"/> that represents the state numbers
        /// of a UA finite state machine.
        /// </summary>
        /// <param name="statesType">The type <see cref="System.Type"/> that represents the state numbers
        /// of a UA finite state machine.</param>
        /// <exception cref="ArgumentException">
        ///     <paramref name="statesType" /> is not an enumeration type type.</exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="statesType" /> is <c>null</c>.
        /// </exception>
        public OpcStateMachineTransitionsAttribute(Type statesType)
        {
            // Only null is rejected here; ensureNotEmpty has no meaning for a Type and is turned
            // off.
            statesType.AssertNotNull(nameof(statesType), ensureNotEmpty: false);

            // A type of transitions must be an enumeration type.
            if (!statesType.IsEnum)
            {
                // Same check as OpcStateMachineStatesAttribute, so both attributes accept exactly
                // the same kinds of types.
                throw new ArgumentException(
                    $"Value must be an enumeration type.",
                    nameof(statesType));
            }

            _statesType = statesType;

            // Loop transitions are allowed by default.
            IsLoop = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether a state can transition to itself.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if a state is allowed to transition to itself; otherwise, <see langword="false"/>.
        /// </value>
        public bool IsLoop
        {
            get { return _isLoop; }
            set { _isLoop = value; }
        }

        /// <summary>
        /// Gets the type <see cref="System.Type"/> of the numbers that specifies the possible states
        /// of a UA finite state machine.
        /// </summary>
        /// <value>
        /// The type <see cref="System.Type"/> of the numbers to identify the possible states of a UA
        /// finite state machine.
        /// </value>
        public Type StatesType => _statesType;
    }
}
