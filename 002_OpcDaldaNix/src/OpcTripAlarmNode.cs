using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	/// The <see cref="OpcTripAlarmNode"/> object defines a specialization of <see cref="OpcOffNormalAlarmNode"/>
	/// that is used for a discreet alarm that trips when its input exceeds a prescribed value.
	/// It is used when the alarm is reset manually or the return to normal condition is caused by an external action.
	/// </summary>
	[OpcEventType(typeof(OpcTripAlarm))]
	public class OpcTripAlarmNode : OpcOffNormalAlarmNode, IStateHolder<TripAlarmState>, IOpcContainer<TripAlarmState>, IOpcContainer
	{
		#region Class Constructors

		/// <summary>
		/// Registers how to build a bare TripAlarmState for this node type when no parent is known.
		/// </summary>
		static OpcTripAlarmNode()
		{
			RegisterFactory<TripAlarmState>( (_) => new TripAlarmState( null ) );
		}

		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTripAlarmNode"/> class.
		/// </summary>
		/// <param name="name">The browse-name of the new node.</param>
		public OpcTripAlarmNode( OpcName name ) : this( name, null )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTripAlarmNode"/> class.
		/// </summary>
		/// <param name="name">The browse-name of the new node.</param>
		/// <param name="id">The preferred id for the new node.</param>
		public OpcTripAlarmNode( OpcName name, OpcNodeId id ) : this( (IOpcNode)null, name, id )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTripAlarmNode"/> class.
		/// </summary>
		/// <param name="parent">The parent node this node will be a child of, or <see langword="null" />.</param>
		/// <param name="name">The browse-name of the new node.</param>
		public OpcTripAlarmNode( IOpcNode parent, OpcName name ) : this( parent, name, null )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcTripAlarmNode"/> class.
		/// </summary>
		/// <param name="parent">The parent node this node will be a child of, or <see langword="null" />.</param>
		/// <param name="name">The browse-name of the new node.</param>
		/// <param name="id">The preferred id for the new node.</param>
		public OpcTripAlarmNode( IOpcNode parent, OpcName name, OpcNodeId id )
			: this( new TripAlarmState( NodeStateExtensions.ToNodeState( parent ) ), parent, name, id )
		{
		}

		/// <summary>
		/// Creates the node around a fresh state without parent, taking name and id from that
		/// state.
		/// </summary>
		internal OpcTripAlarmNode()
			: this( new TripAlarmState( null ) )
		{
		}

		/// <summary>
		/// Name and id default to those already held by the given state; a null state yields a null
		/// name.
		/// </summary>
		internal OpcTripAlarmNode( TripAlarmState state )
			: this( state, state != null ? BrowseNameConverter.ToOpcName( state.BrowseName ) : null )
		{
		}

		internal OpcTripAlarmNode( TripAlarmState state, OpcName name )
			: this( state, name, state != null ? NodeIdExtensions.ToOpcNodeId( state.NodeId ) : null )
		{
		}

		/// <summary>
		/// The parent is derived from the wrapped state rather than given by the caller.
		/// </summary>
		internal OpcTripAlarmNode( TripAlarmState state, OpcName name, OpcNodeId id )
			: this( state, NodeStateExtensions.GetParentNode( state ), name, id )
		{
		}

		internal OpcTripAlarmNode( TripAlarmState state, IOpcNode parent, OpcName name )
			: this( state, parent, name, state != null ? NodeIdExtensions.ToOpcNodeId( state.NodeId ) : null )
		{
		}

		/// <summary>
		/// All constructors end here; the base class takes ownership of the wrapped state.
		/// </summary>
		internal OpcTripAlarmNode( TripAlarmState state, IOpcNode parent, OpcName name, OpcNodeId id )
			: base( state, parent, name, id )
		{
		}

		#endregion

		#region IOpcContainer<TripAlarmState> Implementation

		TripAlarmState IOpcContainer<TripAlarmState>.Content => GetState<TripAlarmState>();

		#endregion

		#region Protected Properties

		protected override OpcNodeId DefaultTypeDefinitionId => OpcEventTypes.TripAlarm;

		#endregion

		#region Protected Methods

		/// <summary>
		/// A branch is a new, unparented trip alarm with the same name and id, so branches keep the
		/// condition identity.
		/// </summary>
		protected override OpcConditionNode CreateBranchCore()
		{
			return new OpcTripAlarmNode( Name, Id );
		}

		#endregion
	}
}
