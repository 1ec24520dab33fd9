/*
 * Creates description variables under the dictionary variable node, one for each struct type in
 * the type dictionary whose data type id is undefined. Each description is read-only and is
 * yielded as soon as it is added as a child. Types whose description node already exists are
 * skipped, so enumerating again adds no duplicates.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix {
    /// <summary>
    ///   Represents a variable node that exposes a dictionary of data type definitions.
    /// </summary>
    public partial class OpcDataTypeDictionaryNode : OpcDataVariableNode<ByteString>, IOpcContainer<Opc.Ua.BaseDataVariableState<ByteString>>, IOpcContainer {
        private IEnumerable<Opc.Ua.NodeState> CreateChildEnumerator(OpcContext context) {
            var rootNode = this.GetState<Opc.Ua.BaseDataVariableState<ByteString>>();
            var rootTypes = this.typeDictionary.GetTypes();

            foreach (var rootType in rootTypes) {
                // A type passes only if it is a struct and has an undefined data type id; every
                // other type is skipped.
                if (!rootType.IsDataTypeIdUndefined() ||
                    !rootType.IsStruct)
                    continue;

                OpcName name = rootType.TypeId.Resolve(context).Namespace.GetName(rootType.Name.Value);
                OpcNodeId encodingId = rootType.Encoding.Id.Resolve(context);
                // The description node id is derived from the encoding id, and it is also the key
                // used to detect an existing child.
                OpcNodeId descriptionId = OpcNodeId.Of(A.T0.Description, encodingId);
                Opc.Ua.NodeId descriptionNodeId = NodeIdExtensions.ToNodeId(descriptionId);

                if (rootNode.GetChild(descriptionNodeId) != null)
                    continue;

                var descriptionNode = new Opc.Ua.BaseDataVariableState<string>(rootNode);
                descriptionNode.BrowseName = OpcContainerExtensions.ContentOrDefault<Opc.Ua.QualifiedName>(name);
                descriptionNode.NodeId = ContainerUnwrapper.NewOf<IOpcContainer<Opc.Ua.NodeId>>(descriptionId).Content;
                descriptionNode.ReferenceTypeId = Opc.Ua.ReferenceTypeIds.HasComponent;
                // The node is attached to the root before Create initializes it, using the system
                // context taken from the OPC context.
                rootNode.AddChild(descriptionNode);

                descriptionNode.Create(OpcContainerExtensions.ContentOrDefault<Opc.Ua.ISystemContext>(context), descriptionNode.NodeId, descriptionNode.BrowseName, descriptionNode.DisplayName, false);

                // The user access level and user write mask copy the node-level values, so the
                // node is read-only for every user.
                descriptionNode.AccessLevel = Opc.Ua.AccessLevels.CurrentRead;
                descriptionNode.UserAccessLevel = descriptionNode.AccessLevel;
                descriptionNode.WriteMask = Opc.Ua.AttributeWriteMask.None;
                descriptionNode.UserWriteMask = descriptionNode.WriteMask;

                descriptionNode.TypeDefinitionId = Opc.Ua.VariableTypeIds.DataTypeDescriptionType;
                // The value is the type's name string, which is the same name used as the browse
                // name.
                descriptionNode.Value = name.Value;

                // The isInverse flag is true, so this HasDescription reference links the
                // description back to the encoding node.
                descriptionNode.AddReference(Opc.Ua.ReferenceTypeIds.HasDescription, true, ContainerUnwrapper.NewOf<IOpcContainer<Opc.Ua.NodeId>>(encodingId)?.Content);

                yield return descriptionNode;
            }
            yield break;
        }
    }
}
