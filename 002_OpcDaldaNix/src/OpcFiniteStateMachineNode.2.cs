using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents an OPC finite state machine.
    /// </summary>
    /// <typeparam name="T">
    ///   The type that defines all possible state values of the state machine.
    ///   A predefined <see cref="Enum"/> will be used by the state machine instance at runtime; any other type can also be used but the values used by the state machine are not predefined.
    /// </typeparam>
    /// <seealso cref="OpcFiniteStateMachineNode"/>
    public class OpcFiniteStateMachineNode<T> : OpcFiniteStateMachineNode, IOpcStateMachine<T>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateMachineNode{T}"/> class.
        /// </summary>
        /// <param name="name">
        ///   The name of the state machine to create.
        /// </param>
        public OpcFiniteStateMachineNode(OpcName name)
            : this(name, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateMachineNode{T}"/> class.
        /// </summary>
        /// <param name="name">
        ///   The name of the state machine to create.
        /// </param>
        /// <param name="id">
        ///   The node ID of the state machine to create; can be <see cref="Opc.DaldaNix.OpcNodeId.Null"/> to request the server to create an unique ID.
        /// </param>
        public OpcFiniteStateMachineNode(OpcName name, OpcNodeId id)
            : this((IOpcNode)null, name, id)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateMachineNode{T}"/> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node that references the new state machine instance; <see langword="null"/> if the state machine instance is an standalone node.
        /// </param>
        /// <param name="name">
        ///   The name of the state machine to create.
        /// </param>
        public OpcFiniteStateMachineNode(IOpcNode parent, OpcName name)
            : this(parent, name, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateMachineNode{T}"/> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node that references the new state machine instance; <see langword="null"/> if the state machine instance is an standalone node.
        /// </param>
        /// <param name="name">
        ///   The name of the state machine to create.
        /// </param>
        /// <param name="id">
        ///   The node ID of the state machine to create; can be <see cref="Opc.DaldaNix.OpcNodeId.Null"/> to request the server to create an unique ID.
        /// </param>
        public OpcFiniteStateMachineNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(null, parent, name, id)
        {
        }

        /// <summary>
        /// Wraps a new foundation state machine node created without a parent. The name and ID are
        /// then taken from that node by the constructor chain below.
        /// </summary>
        internal OpcFiniteStateMachineNode()
            : this(new OpcUaFiniteStateMachineNode(null))
        {
        }

        /// <summary>
        /// Same as the parameterless form, but the wrapper is attached to the given node model.
        /// </summary>
        internal OpcFiniteStateMachineNode(OpcNodeModel model)
            : this(new OpcUaFiniteStateMachineNode(null), model)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateMachineNode{T}"/> class.
        /// </summary>
        /// <param name="content">
        ///   The initial content value managed by the state machine instance.
        /// </param>
        protected internal OpcFiniteStateMachineNode(FiniteStateMachineState content)
            : this(content, null, content?.BrowseName.AsFixed())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateMachineNode{T}"/> class.
        /// </summary>
        /// <param name="content">
        ///   The initial content value managed by the state machine instance.
        /// </param>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        protected internal OpcFiniteStateMachineNode(FiniteStateMachineState content, OpcNodeModel model)
            : this(content, model, content?.BrowseName.AsFixed())
        {
        }

        /// <summary>
        /// When no ID is passed, the ID is read from the wrapped content. Null content yields a
        /// null ID instead of an exception.
        /// </summary>
        internal OpcFiniteStateMachineNode(FiniteStateMachineState content, OpcNodeModel model, OpcName name)
            : this(content, model, name, content?.NodeId.AsFixed())
        {
        }

        /// <summary>
        /// On this path the parent comes from the wrapped content rather than from the caller.
        /// </summary>
        internal OpcFiniteStateMachineNode(FiniteStateMachineState content, OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(content, model, content.GetParentNode(), name, id)
        {
        }

        /// <summary>
        /// The caller supplies the parent; the ID still falls back to the content's own node ID.
        /// </summary>
        internal OpcFiniteStateMachineNode(FiniteStateMachineState content, OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(content, model, parent, name, content?.NodeId.AsFixed())
        {
        }

        /// <summary>
        /// All overloads end here. Content, model, parent, name and ID reach the base class
        /// unchanged.
        /// </summary>
        internal OpcFiniteStateMachineNode(FiniteStateMachineState content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateMachineNode{T}"/> class.
        /// </summary>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="name">
        ///   The name of the state machine to create.
        /// </param>
        protected OpcFiniteStateMachineNode(OpcNodeModel model, OpcName name)
            : this(model, name, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateMachineNode{T}"/> class.
        /// </summary>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="name">
        ///   The name of the state machine to create.
        /// </param>
        /// <param name="id">
        ///   The node ID of the state machine to create; can be <see cref="Opc.DaldaNix.OpcNodeId.Null"/> to request the server to create an unique ID.
        /// </param>
        protected OpcFiniteStateMachineNode(OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(model, null, name, id)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateMachineNode{T}"/> class.
        /// </summary>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="parent">
        ///   The parent node that references the new state machine instance; <see langword="null"/> if the state machine instance is an standalone node.
        /// </param>
        /// <param name="name">
        ///   The name of the state machine to create.
        /// </param>
        protected OpcFiniteStateMachineNode(OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(model, parent, name, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFiniteStateMachineNode{T}"/> class.
        /// </summary>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="parent">
        ///   The parent node that references the new state machine instance; <see langword="null"/> if the state machine instance is an standalone node.
        /// </param>
        /// <param name="name">
        ///   The name of the state machine to create.
        /// </param>
        /// <param name="id">
        ///   The node ID of the state machine to create; can be <see cref="Opc.DaldaNix.OpcNodeId.Null"/> to request the server to create an unique ID.
        /// </param>
        protected OpcFiniteStateMachineNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : this(new OpcUaFiniteStateMachineNode(parent), model, parent, name, id)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks whether the current has <paramref name="newState"/> state and
        /// whether <paramref name="context"/> allows to transit into <paramref name="newState"/>
        /// from the current state or
        /// the current state has <paramref name="newState"/> state.
        /// </summary>
        /// <param name="context">
        ///   The context of the state machine instance.
        /// </param>
        public bool CanChangeStateTo(OpcContext context, T newState)
        {
            // T is passed boxed to the base overload that takes object. Any T the base cannot
            // interpret is handled there, not here.
            return base.CanChangeStateTo(context, newState);
        }

        /// <summary>
        /// Checks whether the current has <paramref name="oldState"/> state and
        /// whether <paramref name="context"/> allows to transit from the <paramref name="oldState"/>
        /// to the <paramref name="newState"/>
        /// or the current state has <paramref name="newState"/> state.
        /// </summary>
        /// <remarks>
        ///   The <see cref="OpcFiniteStateMachineNode.CanChangeStateTo(OpcContext, object, object)"/> allows an application
        ///   to determine whether a call to <see cref="OpcFiniteStateMachineNode.ChangeStateTo(OpcContext, object)"/>
        ///   would fail because the transition is not allowed.
        /// </remarks>
        public bool CanChangeStateTo(OpcContext context, T oldState, T newState)
        {
            // Forwards both states boxed as object. The check therefore follows the base class's
            // rules for untyped state values.
            return base.CanChangeStateTo(context, oldState, newState);
        }

        /// <summary>
        /// Changes the state of the current instance to the specified value using the specified context.
        /// </summary>
        public void ChangeStateTo(OpcContext context, T newState)
        {
            // The cast makes the call bind explicitly to the base overload that takes object.
            base.ChangeStateTo(context, (object)newState);
        }

        /// <summary>
        /// The explicit interface member returns the typed node. It yields null under the same
        /// conditions as GetSubStatesMachineNode.
        /// </summary>
        IOpcStateMachine<TSubStates> IOpcStateMachine<T>.GetSubStatesMachine<TSubStates>(T state)
        {
            return this.GetSubStatesMachineNode<TSubStates>(state);
        }

        /// <summary>
        /// The 'as' cast returns null in two cases: when the state has no sub-states machine, and
        /// when that machine was created for a state type other than TSubStates.
        /// </summary>
        public OpcFiniteStateMachineNode<TSubStates> GetSubStatesMachineNode<TSubStates>(T state)
            => GetSubStatesMachineNode(state) as OpcFiniteStateMachineNode<TSubStates>;

        /// <summary>
        ///   Gets the sub-substates machine for the specified state.
        /// </summary>
        /// <returns>
        ///   An instance of <see cref="OpcFiniteStateMachineNode"/> if <paramref name="state"/> has sub-states machine; with <see langword="null"/> otherwise.
        /// </returns>
        /// <param name="state">
        ///   The state of current finite states machine instance for which to return associated sub-states machine.
        /// </param>
        protected sealed override OpcFiniteStateMachineNode CreateSubStatesMachineNode(object state)
        {
            // Convert.ChangeType cannot target enum types, so enums take the other branch. For
            // other types the state must already be a T or be IConvertible into it; for example, a
            // boxed int 3 with T = long becomes 3L. Otherwise Convert.ChangeType throws, as it
            // does for a null state when T is a value type.
            if (typeof(T).IsEnum == false) {
                var value = Convert.ChangeType(state, typeof(T));
                return this.CreateSubStatesMachineNode((T)value);
            }

            // Enum.ToObject accepts any integral value and does not check it against the named
            // members. For example, a boxed int 2 becomes (T)2 even when no member has the value
            // 2. A null or non-integral state, such as a string, makes it throw.
            var enumValue = Enum.ToObject(typeof(T), state);
            return this.CreateSubStatesMachineNode((T)enumValue);
        }

        /// <summary>
        ///   Gets the sub-substates machine for the specified state.
        /// </summary>
        /// <returns>
        ///   An instance of <see cref="OpcFiniteStateMachineNode"/> if <paramref name="state"/> has sub-states machine; with <see langword="null"/> otherwise.
        /// </returns>
        /// <param name="state">
        ///   The state of current finite states machine instance for which to return associated sub-states machine.
        /// </param>
        protected virtual OpcFiniteStateMachineNode CreateSubStatesMachineNode(T state)
        {
            // A base call is not virtual, so this reaches the base object overload directly. A
            // virtual call would hit the sealed override above, which forwards back here without
            // end.
            return base.CreateSubStatesMachineNode(state);
        }

        #endregion
    }
}
