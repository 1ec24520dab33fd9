using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Opc.Ua
{
	#region BaseDataVariableState Class
        #if (!OPCUA_EXCLUDE_BaseDataVariableState)

	/// <summary>
	/// Stores an instance of the BaseDataVariableType VariableType.
	/// </summary>
	[DataContract(Namespace=Namespaces.OpcUaXsd)]
	public partial class BaseDataVariableState : BaseVariableState
	{
	#region IEnumerable Methods
        protected internal override IEnumerable<NodeState> GetChildren()
        {
            if (EnumStrings != null)
            {
                yield return EnumStrings;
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
