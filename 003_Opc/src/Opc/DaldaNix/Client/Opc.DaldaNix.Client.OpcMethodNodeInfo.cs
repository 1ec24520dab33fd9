/*
 * Enumerates a method node's argument descriptions: it walks the HasProperty children, keeps those
 * whose name equals argumentName, reads each one's Value from the server, and yields one
 * OpcArgumentInfo per OpcArgument in that array.
 */
#pragma warning disable 1591

using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{
    public partial class OpcMethodNodeInfo : OpcNodeInfo
    {
        private IEnumerable<OpcArgumentInfo> EnumerateArguments(string argumentName)
        {
            var context = Context;

            foreach (var childNode in Children(OpcReferenceType.HasProperty))
            {
                if (childNode.Name.Value != argumentName)
                {
                    continue;
                }

                var nodeValue = Context.Client.ReadNode(childNode.NodeId, OpcAttribute.Value).Value;
                var arguments = nodeValue as OpcArgument[];

                // A matching child whose value isn't an OpcArgument array is skipped silently.
                if (arguments is null)
                {
                    continue;
                }

                for (var i = 0; i < arguments.Length; i++)
                {
                    yield return new OpcArgumentInfo(context, ContainerUnwrapper.GetContent<Opc.Ua.Argument>(arguments[i]));
                }
            }
        }
    }
}
