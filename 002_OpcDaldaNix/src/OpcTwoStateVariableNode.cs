using Opc.Ua;
using System;
using System.Diagnostics;

namespace Opc.DaldaNix
{
	/// <summary>
	/// The <see cref="OpcTwoStateVariableNode"/> object defines a specialization of <see cref="OpcStateVariableNode"/> that can have values - <see cref="OpcVariableNode.Value"/>.
	/// </summary>
	[DebuggerDisplay("{DisplayName}-TwoState = {Value}")]
	public class OpcTwoStateVariableNode : OpcStateVariableNode, IStateHolder<TwoStateVariableState>, IOpcContainer<TwoStateVariableState>, IOpcContainer
	{
		#region Private Fields

		/// <summary>
		/// Backing fields keep the values set before the node is applied and hold the last value
		/// seen from the state afterwards.
		/// </summary>
		private DateTime effectiveTransitionTimeBackingField;
		private OpcPropertyNode<DateTime> effectiveTransitionTimeNodeBackingField;
		private OpcText falseStateBackingField;
		private OpcTextPropertyNode falseStateNodeBackingField;
		private DateTime transitionTimeBackingField;
		private OpcPropertyNode<DateTime> transitionTimeNodeBackingField;
		private OpcText trueStateBackingField;
		private OpcTextPropertyNode trueStateNodeBackingField;

		#endregion
		#region Class Constructors

		/// <summary>
		/// Both the plain state type and the adapter map to the adapter, so reads and writes go
		/// through its value conversion.
		/// </summary>
		static OpcTwoStateVariableNode()
		{
			RegisterFactory<TwoStateVariableState>(
				(_) => new TwoStateVariableStateAdapter( null )
			);
			RegisterFactory<TwoStateVariableStateAdapter>(
				(_) => new TwoStateVariableStateAdapter( null )
			);
		}

		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTwoStateVariableNode"/> class.
		/// </summary>
		/// <param name="name">The browse-name of the new node.</param>
		public OpcTwoStateVariableNode( OpcName name ) : this( name, (OpcNodeId)null )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTwoStateVariableNode"/> class.
		/// </summary>
		/// <param name="name">The browse-name of the new node.</param>
		/// <param name="value">The inital value wrapped in a <see cref="OpcValue"/> object.</param>
		public OpcTwoStateVariableNode( OpcName name, OpcText value ) : this( name, null, value )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTwoStateVariableNode"/> class.
		/// </summary>
		/// <param name="name">The browse-name of the new node.</param>
		/// <param name="id">The preferred id for the new node.</param>
		public OpcTwoStateVariableNode( OpcName name, OpcNodeId id ) : this( name, id, OpcText.Null )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTwoStateVariableNode"/> class.
		/// </summary>
		/// <param name="name">The browse-name of the new node.</param>
		/// <param name="id">The preferred id for the new node.</param>
		/// <param name="value">The inital value wrapped in a <see cref="OpcValue"/> object.</param>
		public OpcTwoStateVariableNode( OpcName name, OpcNodeId id, OpcText value ) : this( null, name, id, value )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTwoStateVariableNode"/> class.
		/// </summary>
		/// <param name="parent">The parent node this node will be a child of, or <see langword="null" />.</param>
		/// <param name="name">The browse-name of the new node.</param>
		public OpcTwoStateVariableNode( IOpcNode parent, OpcName name ) : this( parent, name, OpcText.Null )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTwoStateVariableNode"/> class.
		/// </summary>
		/// <param name="parent">The parent node this node will be a child of, or <see langword="null" />.</param>
		/// <param name="name">The browse-name of the new node.</param>
		/// <param name="value">The inital value wrapped in a <see cref="OpcValue"/> object.</param>
		public OpcTwoStateVariableNode( IOpcNode parent, OpcName name, OpcText value ) : this( parent, name, null, value )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTwoStateVariableNode"/> class.
		/// </summary>
		/// <param name="parent">The parent node this node will be a child of, or <see langword="null" />.</param>
		/// <param name="name">The browse-name of the new node.</param>
		/// <param name="id">The preferred id for the new node.</param>
		public OpcTwoStateVariableNode( IOpcNode parent, OpcName name, OpcNodeId id ) : this( parent, name, id, OpcText.Null )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTwoStateVariableNode"/> class.
		/// </summary>
		/// <param name="parent">The parent node this node will be a child of, or <see langword="null" />.</param>
		/// <param name="name">The browse-name of the new node.</param>
		/// <param name="id">The preferred id for the new node.</param>
		/// <param name="value">The inital value wrapped in a <see cref="OpcValue"/> object.</param>
		public OpcTwoStateVariableNode( IOpcNode parent, OpcName name, OpcNodeId id, OpcText value ) : this( new TwoStateVariableStateAdapter( parent ), parent, name, id )
		{
			this.Value = value;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTwoStateVariableNode"/> class.
		/// </summary>
		/// <param name="state">The wrapped two state variable node state.</param>
		internal OpcTwoStateVariableNode( TwoStateVariableState state ) : this( state, state != null ? BrowseNameConverter.ToOpcName( state.BrowseName ) : null )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTwoStateVariableNode"/> class.
		/// </summary>
		/// <param name="state">The wrapped two state variable node state.</param>
		/// <param name="name">The name of the node in UAF code.</param>
		internal OpcTwoStateVariableNode( TwoStateVariableState state, OpcName name ) : this( state, name, state != null ? NodeIdExtensions.ToOpcNodeId( state.NodeId ) : null )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTwoStateVariableNode"/> class.
		/// </summary>
		/// <param name="state">The wrapped two state variable node state.</param>
		/// <param name="name">The name of the node in UAF code.</param>
		/// <param name="id">The node ID of the node.</param>
		internal OpcTwoStateVariableNode( TwoStateVariableState state, OpcName name, OpcNodeId id ) : this( state, NodeStateExtensions.GetParentNode( state ), name, id )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTwoStateVariableNode"/> class.
		/// </summary>
		/// <param name="state">The wrapped two state variable node state.</param>
		/// <param name="parent">The parent node this object belongs to.</param>
		/// <param name="name">The name of the node in UAF code.</param>
		internal OpcTwoStateVariableNode( TwoStateVariableState state, IOpcNode parent, OpcName name ) : this( state, parent, name, state != null ? NodeIdExtensions.ToOpcNodeId( state.NodeId ) : null )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTwoStateVariableNode"/> class.
		/// </summary>
		/// <param name="state">The wrapped two state variable node state.</param>
		/// <param name="parent">The parent node this object belongs to.</param>
		/// <param name="name">The name of the node in UAF code.</param>
		/// <param name="id">The node ID of the node.</param>
		internal OpcTwoStateVariableNode( TwoStateVariableState state, IOpcNode parent, OpcName name, OpcNodeId id ) : base( state, parent, name, id )
		{
		}

		#endregion

		#region IOpcContainer<TwoStateVariableState> Implementation

		TwoStateVariableState IOpcContainer<TwoStateVariableState>.Content => GetState<TwoStateVariableState>();

		#endregion
		#region Public Properties

		/// <summary>
		/// Gets or sets the effective transition time.
		/// </summary>
		/// <value>
		/// The effective transition time.
		/// </value>
		public DateTime EffectiveTransitionTime
		{
			// Once applied, a non-null state value refreshes the cached field; a missing state or
			// value keeps the last cached time.
			get
			{
				if (IsApplied())
				{
					var value = GetState<TwoStateVariableState>()?.EffectiveTransitionTime?.Value;
					if ((effectiveTransitionTimeBackingField != value) && (value != null))
					{
						effectiveTransitionTimeBackingField = (DateTime)value;
					}
				}
				return effectiveTransitionTimeBackingField;
			}
			set
			{
				// The value is cached even when no state exists, so it can be applied later by
				// PreserveAndCreate.
				if (IsApplied())
				{
					var state = GetState<TwoStateVariableState>()?.EffectiveTransitionTime;
					if (state != null)
					{
						state.Value = value;
					}
				}
				effectiveTransitionTimeBackingField = value;
			}
		}

		/// <summary>
		/// Provides access to the <see cref="EffectiveTransitionTime"/> property state node.
		/// </summary>
		/// <value>
		/// The <see cref="OpcPropertyNode{DateTime}"/> object that represents the effective transition time state node.
		/// </value>
		public OpcPropertyNode<DateTime> EffectiveTransitionTimeNode
		{
			get
			{
				// The wrapper is rebuilt only when the underlying property state has changed, so
				// repeated reads return the same object.
				var propertyState = GetState<TwoStateVariableState>()?.EffectiveTransitionTime;

				if (OpcContainerExtensions.ContentOrDefault(effectiveTransitionTimeNodeBackingField) != propertyState)
				{
					effectiveTransitionTimeNodeBackingField =
						propertyState == null ?
						null :
						new OpcPropertyNode<DateTime>( propertyState );
				}

				return effectiveTransitionTimeNodeBackingField;
			}
		}

		/// <summary>
		/// Gets or sets the text for the <see cref="OpcVariableNode.Value"/> when it is false.
		/// </summary>
		/// <value>
		/// The text for the <see cref="OpcVariableNode.Value"/> when it is false.
		/// </value>
		public OpcText FalseState
		{
			// Unlike the time properties, a null state value also overwrites the cache, since the
			// texts may themselves be null.
			get
			{
				if (IsApplied())
				{
					var value = GetState<TwoStateVariableState>()?.FalseState?.Value;
					if (OpcContainerExtensions.ContentOrDefault<LocalizedText>(falseStateBackingField) != value)
					{ 
						falseStateBackingField = (OpcText)value;
					}
				}
				return falseStateBackingField;
			}
			set
			{
				if (IsApplied())
				{
					var state = GetState<TwoStateVariableState>()?.FalseState;
					if (state != null)
					{
						state.Value = (LocalizedText)value;
					}
				}
				falseStateBackingField = value;
			}
		}

		/// <summary>
		/// Provides access to the <see cref="FalseState"/> property state node.
		/// </summary>
		/// <value>
		/// The <see cref="OpcTextPropertyNode"/> object that represents the false state state node.
		/// </value>
		public OpcTextPropertyNode FalseStateNode
		{
			get
			{
				var propertyState = GetState<TwoStateVariableState>()?.FalseState;

				if (OpcContainerExtensions.ContentOrDefault(falseStateNodeBackingField) != propertyState)
				{
					falseStateNodeBackingField =
						propertyState == null ?
						null :
						new OpcTextPropertyNode( propertyState );
				}

				return falseStateNodeBackingField;
			}
		}

		/// <summary>
		/// Gets or sets the transition time.
		/// </summary>
		/// <value>
		/// The transition time.
		/// </value>
		public DateTime TransitionTime
		{
			get
			{
				if (IsApplied())
				{
					var value = GetState<TwoStateVariableState>()?.TransitionTime?.Value;
					if ((transitionTimeBackingField != value) && (value != null))
					{
						transitionTimeBackingField = (DateTime)value;
					}
				}
				return transitionTimeBackingField;
			}
			set
			{
				if (IsApplied())
				{
					var state = GetState<TwoStateVariableState>()?.TransitionTime;
					if (state != null)
					{
						state.Value = value;
					}
				}
				transitionTimeBackingField = value;
			}
		}

		/// <summary>
		/// Provides access to the <see cref="TransitionTime"/> property state node.
		/// </summary>
		/// <value>
		/// The <see cref="OpcPropertyNode{DateTime}"/> object that represents the transition time state node.
		/// </value>
		public OpcPropertyNode<DateTime> TransitionTimeNode
		{
			get
			{
				var propertyState = GetState<TwoStateVariableState>()?.TransitionTime;

				if (OpcContainerExtensions.ContentOrDefault(transitionTimeNodeBackingField) != propertyState)
				{
					transitionTimeNodeBackingField =
						propertyState == null ?
						null :
						new OpcPropertyNode<DateTime>( propertyState );
				}

				return transitionTimeNodeBackingField;
			}
		}

		/// <summary>
		/// Gets or sets the text for the <see cref="OpcVariableNode.Value"/> when it is true.
		/// </summary>
		/// <value>
		/// The text for the <see cref="OpcVariableNode.Value"/> when it is true.
		/// </value>
		public OpcText TrueState
		{
			get
			{
				if (IsApplied())
				{
					var value = GetState<TwoStateVariableState>()?.TrueState?.Value;
					if (OpcContainerExtensions.ContentOrDefault<LocalizedText>(trueStateBackingField) != value)
					{ 
						trueStateBackingField = (OpcText)value;
					}
				}
				return trueStateBackingField;
			}
			set
			{
				if (IsApplied())
				{
					var state = GetState<TwoStateVariableState>()?.TrueState;
					if (state != null)
					{
						state.Value = (LocalizedText)value;
					}
				}
				trueStateBackingField = value;
			}
		}

		/// <summary>
		/// Provides access to the <see cref="TrueState"/> property state node.
		/// </summary>
		/// <value>
		/// The <see cref="OpcTextPropertyNode"/> object that represents the true state state node.
		/// </value>
		public OpcTextPropertyNode TrueStateNode
		{
			get
			{
				var propertyState = GetState<TwoStateVariableState>()?.TrueState;

				if (OpcContainerExtensions.ContentOrDefault(trueStateNodeBackingField) != propertyState)
				{
					trueStateNodeBackingField =
						propertyState == null ?
						null :
						new OpcTextPropertyNode( propertyState );
				}

				return trueStateNodeBackingField;
			}
		}


		/// <summary>
		/// Gets or sets the value for <see cref="OpcNodes.Boolean"/> conform nodes.
		/// </summary>
		/// <value>
		/// The value for <see cref="OpcNodes.Boolean"/> conform nodes.
		/// </value>
		public new bool VariableId
		{
			// The cast throws if the underlying value is null or not a boolean.
			get { return (bool)base.VariableId; }
			set { base.VariableId = value; }
		}

		#endregion
		#region Protected Properties

		/// <summary>
		/// Gets the default type definition node identifer for <see cref="OpcNodeClass.ObjectType"/> nodes.
		/// </summary>
		/// <value>
		/// The default type definition node identifer for <see cref="OpcNodeClass.ObjectType"/> nodes.
		/// </value>
		protected override OpcNodeId DefaultTypeDefinitionId { get => OpcVariableTypes.TwoStateVariableId; }

		#endregion

		#region Protected Methods

		protected override void InitializeDefaults()
		{
			base.InitializeDefaults();

			// Defaults to false only on first initialization, so a value restored from state is
			// not overwritten.
			if (!WasInitialized())
			{
				VariableId = false;
			}
		}

		/// <summary>
		/// Child names resolve to the typed property wrappers, so lookups share the objects exposed
		/// by the properties.
		/// </summary>
		private protected override IOpcNode FindChildNode( OpcContext context, OpcName name )
		{
			if (name == (OpcName)"EffectiveTransitionTime") return EffectiveTransitionTimeNode;
			if (name == (OpcName)"FalseState") return FalseStateNode;
			if (name == (OpcName)"TransitionTime") return TransitionTimeNode;
			if (name == (OpcName)"TrueState") return TrueStateNode;

			return base.FindChildNode( context, name );
		}

		/// <summary>
		/// Runs after the base creates the state, so the cached values set before applying are
		/// pushed into the new child states.
		/// </summary>
		private protected override void PreserveAndCreate( OpcContext context )
		{
			base.PreserveAndCreate( context );

			// Assumes the base has created the state; a null state throws here.
			var state = GetState<TwoStateVariableState>();

			var variableIdState = state.Id;
			if (variableIdState != null)
			{
				// Child property nodes get a null id so that their ids come from the created
				// state.
				VariableIdNode = new OpcPropertyNode<bool>( variableIdState, (OpcName)variableIdState.BrowseName, OpcNodeId.Null );
				VariableIdNode.Value = VariableId;
			}

			var effectiveTransitionTimeState = state.EffectiveTransitionTime;
			if (effectiveTransitionTimeState != null)
			{
				effectiveTransitionTimeNodeBackingField = new OpcPropertyNode<DateTime>( effectiveTransitionTimeState, (OpcName)effectiveTransitionTimeState.BrowseName, OpcNodeId.Null )
				{
					Value = effectiveTransitionTimeBackingField
				};
			}

			var falseStateState = state.FalseState;
			if (falseStateState != null)
			{
				falseStateNodeBackingField = new OpcTextPropertyNode( falseStateState, (OpcName)falseStateState.BrowseName, OpcNodeId.Null )
				{
					Value = falseStateBackingField
				};
			}

			var transitionTimeState = state.TransitionTime;
			if (transitionTimeState != null)
			{
				transitionTimeNodeBackingField = new OpcPropertyNode<DateTime>( transitionTimeState, (OpcName)transitionTimeState.BrowseName, OpcNodeId.Null )
				{
					Value = transitionTimeBackingField
				};
			}

			var trueStateState = state.TrueState;
			if (trueStateState != null)
			{
				trueStateNodeBackingField = new OpcTextPropertyNode( trueStateState, (OpcName)trueStateState.BrowseName, OpcNodeId.Null )
				{
					Value = trueStateBackingField
				};
			}


		}

		#endregion

		#region Internal Classes

		/// <summary>
		/// Adapts values between wrapped library container types and the stack's own types during
		/// read and write.
		/// </summary>
		internal sealed class TwoStateVariableStateAdapter : TwoStateVariableState
		{
			#region Constructors

			public TwoStateVariableStateAdapter( IOpcNode parent ) : base( NodeStateExtensions.ToNodeState( parent ) )
			{
			}

			#endregion

			#region Protected Methods

			protected override ServiceResult ReadValueAttribute( ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref Object value, ref DateTime timestamp )
			{
				var result = base.ReadValueAttribute( context, indexRange, dataEncoding, ref value, ref timestamp );

				// Values whose type implements the transient container interface are unwrapped to
				// their content before returning to the stack.
				if (value != null)
				{
					// Handle nodes with custom UAF types.
					const String transientTypeName = "Opc.Ua.Configuration.Transient.";

					var type = value.GetType();

					var valueType = type;
					if (type.IsArray)
					{
						valueType = type.GetElementType();
					}

					// The interface is found by name, so types from another assembly that carry
					// the same interface name also match.
					var containerType = valueType.GetInterface( transientTypeName + "IOpcContainer`1" );
					if (containerType != null)
					{
						// The element type becomes the container's generic argument, e.g. a
						// container of string yields a string array.
						valueType = containerType.GetGenericArguments()[0];
						if (type.IsArray)
						{
							var originValues = (Array)value;
							var convertedValues = (Array)Activator.CreateInstance( valueType.MakeArrayType(), originValues.Length );

							for (int index = 0; index < originValues.Length; index++)
							{
								var originValue = originValues.GetValue( index ) as IOpcContainer;
								if (originValue != null)
								{
									// Elements that are null or not containers stay at the default
									// of the converted array.
									convertedValues.SetValue( originValue.Content, index );
								}
							}

							value = convertedValues;
						}
						else
						{
							var containerValue = value as IOpcContainer;
							value =
								containerValue == null ?
								null :
								containerValue.Content;
						}
					}
				}

				return result;
			}

			protected override ServiceResult WriteValueAttribute( ISystemContext context, NumericRange indexRange, Object value, StatusCode statusCode, DateTime timestamp )
			{
				// Only variables of DataValue type wrap incoming values as OpcValue before the
				// base stores them.
				if (DataType == DataTypeIds.DataValue)
				{
					var values = value as DataValue[];
					if (values == null)
					{
						var containerValue = value as DataValue;
						// A single value that is not a DataValue is still wrapped, so
						// non-DataValue input is not rejected here; null and values already
						// wrapped are stored as they are.
						value =
							containerValue == null ?
							(value == null || value is OpcValue || value is OpcValue[] ? value : new OpcValue( value )) :
							new OpcValue( containerValue );
					}
					else
					{
						var containerValues = new OpcValue[values.Length];
						for (int index = 0; index < values.Length; index++)
						{
							var containerValue = values[index];
							if (containerValue != null)
							{
								// Null array entries stay null in the converted array.
								containerValues[index] = new OpcValue( containerValue );
							}
						}
						value = containerValues;
					}
				}

				return base.WriteValueAttribute( context, indexRange, value, statusCode, timestamp );
			}

			#endregion
		}

		#endregion
	}
}
