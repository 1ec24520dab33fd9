using System.Collections.Generic;
using System.CodeDom.Compiler;
namespace Opc.Ua
{
	#region BuildInfoVariableState Class
        #if (!OPCUA_EXCLUDE_BuildInfoVariableState)

	/// <summary>
	/// Stores an instance of the BuildInfoType VariableType.
	/// </summary>
    [Android.Runtime.Preserve()]
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
	public partial class BuildInfoVariableState : BaseDataVariableState<BuildInfo>
	{
	#region IEnumerable Methods
        protected internal override IEnumerable<NodeState> GetChildren()
        {
            if (ProductUri != null)
            {
                yield return ProductUri;
            }

            if (ManufacturerName != null)
            {
                yield return ManufacturerName;
            }

            if (ProductName != null)
            {
                yield return ProductName;
            }

            if (SoftwareVersion != null)
            {
                yield return SoftwareVersion;
            }

            if (BuildNumber != null)
            {
                yield return BuildNumber;
            }

            if (BuildDate != null)
            {
                yield return BuildDate;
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
