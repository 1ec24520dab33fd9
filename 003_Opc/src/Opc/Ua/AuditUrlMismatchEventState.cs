using System.Collections.Generic;
using System.CodeDom.Compiler;
namespace Opc.Ua
{
	#region AuditUrlMismatchEventState Class
        #if (!OPCUA_EXCLUDE_AuditUrlMismatchEventState)

	/// <summary>
	/// Stores an instance of the AuditUrlMismatchEventType ObjectType.
	/// </summary>
    [Android.Runtime.Preserve()]
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
	public partial class AuditUrlMismatchEventState : AuditCreateSessionEventState
	{
	#region IEnumerable Methods
        protected internal override IEnumerable<NodeState> GetChildren()
        {
            if (EndpointUrl != null)
            {
                yield return EndpointUrl;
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
