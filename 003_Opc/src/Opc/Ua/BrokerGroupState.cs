using System.Collections.Generic;
using System.CodeDom.Compiler;
namespace Opc.Ua
{
	#region BrokerGroupState Class
        #if (!OPCUA_EXCLUDE_BrokerGroupState)

	/// <summary>
	/// Stores an instance of the BrokerGroupType ObjectType.
	/// </summary>
    [Android.Runtime.Preserve()]
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
	public partial class BrokerGroupState : PubSubGroupState
	{
	#region IEnumerable Methods
        protected internal override IEnumerable<NodeState> GetChildren()
        {
            if (QueueName != null)
            {
                yield return QueueName;
            }

            if (ResourceUri != null)
            {
                yield return ResourceUri;
            }

            if (AuthenticationProfileUri != null)
            {
                yield return AuthenticationProfileUri;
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
