/*
 * Describes a node type: children and references come back empty here, and members are built by
 * taking each member of the base type, if there is one, and rebinding it to this type through
 * AsInherited.
 */
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
	public abstract partial class OpcNodeTypeInfo : IOpcType, IOpcNodeTypeInfo, IOpcNodeInfo
	{
		private IEnumerable<IOpcNodeInfo> GetChildren(OpcReferenceCollection references)
		{
			yield break;
		}

		protected virtual IEnumerable<OpcNodeMemberInfo> GetMembersCore()
		{
			OpcNodeTypeInfo baseType = this.BaseType;
			if (baseType != null)
			{
				OpcNodeMemberInfo[] members = baseType.GetMembers();
				for (int i = 0; i < members.Length; i++)
				{
					yield return members[i].AsInherited(this);
				}
			}
			yield break;
		}

		private IEnumerable<OpcReference> GetReferences()
		{
			yield break;
		}
	}
}
