/*
 * Reads a method's argument list: each HasProperty child whose name matches propertyName is read
 * from the server, and every OpcArgument in its value becomes an OpcArgumentInfo.
 */
using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    ///   Provides detail information about an OPC UA Method node.
    /// </summary>
    public partial class OpcMethodNodeInfo : OpcNodeInfo
    {
        private IEnumerable<OpcArgumentInfo> GetArguments(string propertyName)
        {
            var context = this.Context;

            foreach (var child in this.Children(OpcReferenceType.HasProperty))
            {
                if (child.Name.Value != propertyName)
                    continue;

                // One server read happens per matching child, and only as the sequence is
                // enumerated.
                var value = context.Client.ReadNode(child.NodeId, OpcAttribute.Value).Value;

                // A value that is not an OpcArgument array contributes nothing.
                if (value as OpcArgument[] is OpcArgument[] array)
                {
                    for (var i = 0; i < array.Length; i++)
                    {
                        var argument = new OpcArgumentInfo(context, ContentResolver.Q<Argument>(array[i]));

                        yield return argument;
                    }
                }
            }
        }
    }
}
