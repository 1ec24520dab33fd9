/*
 * Expands an OpcAttributes flag set into the individual OpcAttribute values it contains, with one
 * test per known attribute.
 */
namespace Opc.DaldaNix
{
	using System.Collections.Generic;

	internal static class OpcAttributesExtensions
	{
		/// <summary>
		/// This is a lazy iterator, so nothing is tested until the result is enumerated, and
		/// enumerating again repeats the tests. Values come out in the fixed order of the checks
		/// below, which is alphabetical by name rather than by bit value, and each attribute
		/// appears at most once.
		/// </summary>
		public static IEnumerable<OpcAttribute> GetAttributeValues(this OpcAttributes attributes)
		{
			// Each test needs every bit of the member to be set, so a member that combined several
			// bits is yielded only when all of them are present, never on a partial overlap.
			if ((attributes & OpcAttributes.AccessLevel) == OpcAttributes.AccessLevel)
			{
				yield return OpcAttribute.AccessLevel;
			}

			if ((attributes & OpcAttributes.AccessLevelEx) == OpcAttributes.AccessLevelEx)
			{
				yield return OpcAttribute.AccessLevelEx;
			}

			if ((attributes & OpcAttributes.AccessRestrictions) == OpcAttributes.AccessRestrictions)
			{
				yield return OpcAttribute.AccessRestrictions;
			}

			if ((attributes & OpcAttributes.ArrayDimensions) == OpcAttributes.ArrayDimensions)
			{
				yield return OpcAttribute.ArrayDimensions;
			}

			// For example, a set holding just Value and BrowseName yields BrowseName first and
			// Value last, whatever their bit positions.
			if ((attributes & OpcAttributes.BrowseName) == OpcAttributes.BrowseName)
			{
				yield return OpcAttribute.BrowseName;
			}

			if ((attributes & OpcAttributes.ContainsNoLoops) == OpcAttributes.ContainsNoLoops)
			{
				yield return OpcAttribute.ContainsNoLoops;
			}

			if ((attributes & OpcAttributes.DataType) == OpcAttributes.DataType)
			{
				yield return OpcAttribute.DataType;
			}

			if ((attributes & OpcAttributes.DataTypeDefinition) == OpcAttributes.DataTypeDefinition)
			{
				yield return OpcAttribute.DataTypeDefinition;
			}

			if ((attributes & OpcAttributes.Description) == OpcAttributes.Description)
			{
				yield return OpcAttribute.Description;
			}

			if ((attributes & OpcAttributes.DisplayName) == OpcAttributes.DisplayName)
			{
				yield return OpcAttribute.DisplayName;
			}

			// Bits that match none of these checks are ignored, and an input with none of these
			// bits yields an empty sequence.
			if ((attributes & OpcAttributes.EventNotifier) == OpcAttributes.EventNotifier)
			{
				yield return OpcAttribute.EventNotifier;
			}

			if ((attributes & OpcAttributes.Executable) == OpcAttributes.Executable)
			{
				yield return OpcAttribute.Executable;
			}

			if ((attributes & OpcAttributes.InverseName) == OpcAttributes.InverseName)
			{
				yield return OpcAttribute.InverseName;
			}

			if ((attributes & OpcAttributes.IsAbstract) == OpcAttributes.IsAbstract)
			{
				yield return OpcAttribute.IsAbstract;
			}

			if ((attributes & OpcAttributes.IsHistorizing) == OpcAttributes.IsHistorizing)
			{
				yield return OpcAttribute.IsHistorizing;
			}

			if ((attributes & OpcAttributes.MinimumSamplingInterval) == OpcAttributes.MinimumSamplingInterval)
			{
				yield return OpcAttribute.MinimumSamplingInterval;
			}

			if ((attributes & OpcAttributes.NodeCategory) == OpcAttributes.NodeCategory)
			{
				yield return OpcAttribute.NodeCategory;
			}

			if ((attributes & OpcAttributes.NodeId) == OpcAttributes.NodeId)
			{
				yield return OpcAttribute.NodeId;
			}

			if ((attributes & OpcAttributes.RolePermissions) == OpcAttributes.RolePermissions)
			{
				yield return OpcAttribute.RolePermissions;
			}

			if ((attributes & OpcAttributes.Symmetric) == OpcAttributes.Symmetric)
			{
				yield return OpcAttribute.Symmetric;
			}

			if ((attributes & OpcAttributes.UserAccessLevel) == OpcAttributes.UserAccessLevel)
			{
				yield return OpcAttribute.UserAccessLevel;
			}

			if ((attributes & OpcAttributes.UserExecutable) == OpcAttributes.UserExecutable)
			{
				yield return OpcAttribute.UserExecutable;
			}

			if ((attributes & OpcAttributes.UserRolePermissions) == OpcAttributes.UserRolePermissions)
			{
				yield return OpcAttribute.UserRolePermissions;
			}

			if ((attributes & OpcAttributes.UserWriteAccess) == OpcAttributes.UserWriteAccess)
			{
				yield return OpcAttribute.UserWriteAccess;
			}

			if ((attributes & OpcAttributes.Value) == OpcAttributes.Value)
			{
				yield return OpcAttribute.Value;
			}

			if ((attributes & OpcAttributes.ValueRank) == OpcAttributes.ValueRank)
			{
				yield return OpcAttribute.ValueRank;
			}

			// WriteAccess is checked last, so when it is present it is always the final element.
			if ((attributes & OpcAttributes.WriteAccess) == OpcAttributes.WriteAccess)
			{
				yield return OpcAttribute.WriteAccess;
			}
		}
	}
}
