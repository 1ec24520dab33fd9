/*
 * Int-backed list of twenty service kinds numbered 0 to 19 without gaps, with Custom at zero as
 * the default.
 */
namespace Opc.DaldaNix.Services
{
	/// <summary>
	/// Specifies the type of an OPC UA service.
	/// </summary>
	internal enum OpcServiceType
		: int
	{
		Custom = 0,
		AddNodes = 1,
		AddReferences = 2,
		Browse = 3,
		BrowseNext = 4,
		CallMethods = 5,
		DeleteNodes = 6,
		DeleteReferences = 7,
		/// <summary>
		/// History reading has two kinds, one for node history and one for event history.
		/// </summary>
		ReadNodesHistory = 8,
		ReadEventsHistory = 9,
		ReadNodes = 10,
		UpdateNodesHistory = 11,
		WriteNodes = 12,
		CreateSubscription = 13,
		ModifySubscription = 14,
		DeleteSubscription = 15,
		SetMonitoringMode = 16,
		RegisterNodes = 17,
		UnregisterNodes = 18,
		TranslatePaths = 19
	}
}
