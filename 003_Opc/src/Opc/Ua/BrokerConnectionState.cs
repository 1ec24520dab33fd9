using System.Collections.Generic;
using System.CodeDom.Compiler;
namespace Opc.Ua
{
	#region BrokerConnectionState Class
        #if (!OPCUA_EXCLUDE_BrokerConnectionState)

	/// <summary>
	/// Stores an instance of the BrokerConnectionType ObjectType.
	/// </summary>
    [Android.Runtime.Preserve()]
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
	public partial class BrokerConnectionState : PubSubConnectionState
	{
	#region IEnumerable Methods
        protected internal override IEnumerable<NodeState> GetChildren()
        {
            if (ResourceUri != null)
            {
                yield return ResourceUri;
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
