/*
 * Lazily yields this type's member infos in three passes: those from this.Q, then each
 * BaseInstanceState child of egm, then each target reached by a qualifying forward reference. The
 * second and third passes wrap their results with c3JBQ.
 */
using Opc.Ua;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix
{
  internal sealed partial class StateNodeTypeInfo : OpcNodeTypeInfo, IOpcContainer<BaseTypeState>, IOpcContainer
  {
    [DebuggerHidden]
    private IEnumerable<OpcNodeMemberInfo> EnumerateMembers()
    {
      foreach (OpcNodeMemberInfo info in this.Q())
        yield return info;
      // The context is resolved once and is used only by GetReferences.
      ISystemContext context = ContentResolver.Q<ISystemContext>((IOpcContainer<ISystemContext>) OpcContext.Empty);
      foreach (object child in this.egm.GetChildren())
      {
        BaseInstanceState instance = child as BaseInstanceState;
        if (instance != null)
          yield return this.c3JBQ(instance);
      }
      List<IReference> referenceList = new List<IReference>();
      this.egm.GetReferences(context, (IList<IReference>) referenceList);
      for (int i = 0; i < referenceList.Count; ++i)
      {
        IReference reference = referenceList[i];
        // Null entries and inverse references are skipped, so only references leaving this node
        // are followed.
        if (reference == null || reference.IsInverse)
          continue;
        NodeId referenceTypeId = reference.ReferenceTypeId;
        // Only these five reference types pass, and any other type is skipped.
        if (!(referenceTypeId == ReferenceTypeIds.HasComponent) && !(referenceTypeId == ReferenceTypeIds.HasProperty) && !(referenceTypeId == ReferenceTypeIds.HasChild) && !(referenceTypeId == ReferenceTypeIds.Organizes) && !(referenceTypeId == ReferenceTypeIds.HasOrderedComponent))
          continue;
        // Targets for which V returns null are skipped.
        BaseInstanceState state = this.V(reference.TargetId);
        if (state != null)
        {
          BaseInstanceState instance = state;
          yield return this.c3JBQ(instance);
        }
      }
    }
  }
}
