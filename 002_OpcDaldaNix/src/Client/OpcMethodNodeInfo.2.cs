/*
 * Finds the method's HasProperty children whose name equals the given one, reads each match's
 * value from the server, and yields one argument info for each argument in an array value.
 */
using System.Collections;
using System.Collections.Generic;
namespace Opc.DaldaNix.Client;
public partial class OpcMethodNodeInfo : OpcNodeInfo {
    public IEnumerable<OpcArgumentInfo> EnumerateArguments(string argumentName) {
        var targetContext = Context;
        foreach(var child in Children(OpcReferenceType.HasProperty)) {
            if (child.Name.Value != argumentName) continue;
            // Each matching child costs one server read, done while the sequence is being
            // enumerated.
            object value = Context.Client.ReadNode(child.NodeId, OpcAttribute.Value).Value;
            // Values that are not argument arrays, including null, are skipped without error.
            if (!(value is OpcArgument[] arguments)) continue;
            for (int i = 0; i < arguments.Length; i++) {
                yield return new OpcArgumentInfo(targetContext, ContainerUnwrapper.ContentOrDefault<Opc.Ua.Argument>(arguments[i]));
            }
        }
    }
}
