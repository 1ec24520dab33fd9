using System.Collections.Generic;
using System.CodeDom.Compiler;
namespace Opc.Ua
{
	#region AuditUpdateMethodEventState Class
        #if (!OPCUA_EXCLUDE_AuditUpdateMethodEventState)

	/// <summary>
	/// Stores an instance of the AuditUpdateMethodEventType ObjectType.
	/// </summary>
    [Android.Runtime.Preserve()]
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
	public partial class AuditUpdateMethodEventState : AuditEventState
	{
	#region IEnumerable Methods
        protected internal override IEnumerable<NodeState> GetChildren()
        {
            if (MethodId != null)
            {
                yield return MethodId;
            }

            if (InputArguments != null)
            {
                yield return InputArguments;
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
