/*
 * Turns an OpcAttributes flag combination into the matching OpcAttribute values, one per flag
 * whose bits are all set, so callers can loop over single attributes instead of testing masks
 * themselves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix
{
  internal static class AttributeSets
  {
    /// <summary>
    /// This is an iterator, so nothing is tested until enumeration starts, and each new enumeration
    /// reruns the checks on the captured argument. Results come in the fixed order of the checks
    /// below, not in the enum's numeric order, so AccessLevel | Value yields AccessLevel and then
    /// Value. DebuggerHidden keeps the debugger from stepping into this body.
    /// </summary>
    [DebuggerHidden]
    internal static IEnumerable<OpcAttribute> EnumerateAttributes(OpcAttributes attributes)
    {
      // This is a full-mask test: a flag counts only when every one of its bits is present, so a
      // partial overlap yields nothing.
      if ((attributes & OpcAttributes.AccessLevel) == OpcAttributes.AccessLevel)
        yield return OpcAttribute.AccessLevel;
      if ((attributes & OpcAttributes.ArrayDimensions) == OpcAttributes.ArrayDimensions)
        yield return OpcAttribute.ArrayDimensions;
      if ((attributes & OpcAttributes.BrowseName) == OpcAttributes.BrowseName)
        yield return OpcAttribute.BrowseName;
      if ((attributes & OpcAttributes.ContainsNoLoops) == OpcAttributes.ContainsNoLoops)
        yield return OpcAttribute.ContainsNoLoops;
      if ((attributes & OpcAttributes.DataType) == OpcAttributes.DataType)
        yield return OpcAttribute.DataType;
      if ((attributes & OpcAttributes.Description) == OpcAttributes.Description)
        yield return OpcAttribute.Description;
      if ((attributes & OpcAttributes.DisplayName) == OpcAttributes.DisplayName)
        yield return OpcAttribute.DisplayName;
      if ((attributes & OpcAttributes.EventNotifier) == OpcAttributes.EventNotifier)
        yield return OpcAttribute.EventNotifier;
      if ((attributes & OpcAttributes.Executable) == OpcAttributes.Executable)
        yield return OpcAttribute.Executable;
      if ((attributes & OpcAttributes.InverseName) == OpcAttributes.InverseName)
        yield return OpcAttribute.InverseName;
      if ((attributes & OpcAttributes.IsAbstract) == OpcAttributes.IsAbstract)
        yield return OpcAttribute.IsAbstract;
      if ((attributes & OpcAttributes.IsHistorizing) == OpcAttributes.IsHistorizing)
        yield return OpcAttribute.IsHistorizing;
      if ((attributes & OpcAttributes.MinimumSamplingInterval) == OpcAttributes.MinimumSamplingInterval)
        yield return OpcAttribute.MinimumSamplingInterval;
      if ((attributes & OpcAttributes.NodeCategory) == OpcAttributes.NodeCategory)
        yield return OpcAttribute.NodeCategory;
      if ((attributes & OpcAttributes.NodeId) == OpcAttributes.NodeId)
        yield return OpcAttribute.NodeId;
      if ((attributes & OpcAttributes.Symmetric) == OpcAttributes.Symmetric)
        yield return OpcAttribute.Symmetric;
      // The User entries are tested on their own, so a user flag is yielded whether or not its
      // non-user counterpart is set.
      if ((attributes & OpcAttributes.UserAccessLevel) == OpcAttributes.UserAccessLevel)
        yield return OpcAttribute.UserAccessLevel;
      if ((attributes & OpcAttributes.UserExecutable) == OpcAttributes.UserExecutable)
        yield return OpcAttribute.UserExecutable;
      if ((attributes & OpcAttributes.UserWriteAccess) == OpcAttributes.UserWriteAccess)
        yield return OpcAttribute.UserWriteAccess;
      if ((attributes & OpcAttributes.Value) == OpcAttributes.Value)
        yield return OpcAttribute.Value;
      if ((attributes & OpcAttributes.ValueRank) == OpcAttributes.ValueRank)
        yield return OpcAttribute.ValueRank;
      // Any set bits not covered by these checks are dropped without an error.
      if ((attributes & OpcAttributes.WriteAccess) == OpcAttributes.WriteAccess)
        yield return OpcAttribute.WriteAccess;
    }
  }
}
