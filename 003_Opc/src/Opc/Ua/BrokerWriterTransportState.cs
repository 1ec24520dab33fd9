using System.Collections.Generic;
using System.CodeDom.Compiler;
namespace Opc.Ua
{
	#region BrokerWriterTransportState Class
        #if (!OPCUA_EXCLUDE_BrokerWriterTransportState)

	/// <summary>
	/// Stores an instance of the BrokerWriterTransportType ObjectType.
	/// </summary>
    [Android.Runtime.Preserve()]
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
	public partial class BrokerWriterTransportState : DataSetWriterTransportState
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

            if (RequestedDeliveryGuarantee != null)
            {
                yield return RequestedDeliveryGuarantee;
            }

            if (MetaDataQueueName != null)
            {
                yield return MetaDataQueueName;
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
