using System.Collections.Generic;
using System.CodeDom.Compiler;
namespace Opc.Ua
{
	#region AuditWriteUpdateEventState Class
        #if (!OPCUA_EXCLUDE_AuditWriteUpdateEventState)

	/// <summary>
	/// Stores an instance of the AuditWriteUpdateEventType ObjectType.
	/// </summary>
    [Android.Runtime.Preserve()]
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
	public partial class AuditWriteUpdateEventState : AuditUpdateEventState
	{
	#region IEnumerable Methods
        protected internal override IEnumerable<NodeState> GetChildren()
        {
            if (AttributeId != null)
            {
                yield return AttributeId;
            }

            if (IndexRange != null)
            {
                yield return IndexRange;
            }

            if (OldValue != null)
            {
                yield return OldValue;
            }

            if (NewValue != null)
            {
                yield return NewValue;
            }

            foreach (NodeState child in base.GetChildren())
            {
                yield return child;
            }
        }
	#endregion
	}
        #endif
		#endregion
}
