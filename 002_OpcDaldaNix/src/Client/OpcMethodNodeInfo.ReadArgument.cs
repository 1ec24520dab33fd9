/*
 * Reads the argument list kept in a property of this method node whose browse name equals the
 * given name. It yields one argument info for each Argument in that property's value.
 */
using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides access to a method node of the OPC UA server's namespace.
    /// </summary>
    public partial class OpcMethodNodeInfo : OpcNodeInfo
    {
        private IEnumerable<OpcArgumentInfo> ReadArgument(string browseName)
        {
            var context = this.Context;

            foreach (OpcNodeInfo nodeInfo in this.Children(OpcReferenceType.HasProperty))
            {
                if (nodeInfo.Name.Value == browseName)
                {
                    OpcValue value = this.Context.Client.ReadNode(nodeInfo.NodeId, OpcAttribute.Value);

                    // A value that is not an Argument array is skipped, and every property with a
                    // matching name is read in turn.
                    if (value.Value is Argument[] arguments)
                    {
                        for (var i = 0; i < arguments.Length; i++)
                        {
                            yield return new OpcArgumentInfo(context, arguments[i]);
                        }
                    }
                }
            }
        }
    }

}
