using System.Collections.Generic;
using System.CodeDom.Compiler;
namespace Opc.Ua
{
	#region AuditUpdateStateEventState Class
        #if (!OPCUA_EXCLUDE_AuditUpdateStateEventState)

	/// <summary>
	/// Stores an instance of the AuditUpdateStateEventType ObjectType.
	/// </summary>
    [Android.Runtime.Preserve()]
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
	public partial class AuditUpdateStateEventState : AuditUpdateMethodEventState
	{
	#region IEnumerable Methods
        protected internal override IEnumerable<NodeState> GetChildren()
        {
            if (OldStateId != null)
            {
                yield return OldStateId;
            }

            if (NewStateId != null)
            {
                yield return NewStateId;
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
