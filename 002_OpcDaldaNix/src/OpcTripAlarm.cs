using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	/// Represents an OPC-UA alarm of type TripAlarmType.
	/// </summary>
	public class OpcTripAlarm : OpcOffNormalAlarm
	{
		#region Constructors

		/// <summary>
		/// Bound to the data store that supplies the condition data of a TripAlarmType event.
		/// </summary>
		[Binding]
		public OpcTripAlarm( IOpcReadOnlyNodeDataStore dataStore ) : base(dataStore)
		{
		}

		#endregion

	}
}
