using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC UA data type dictionary as a standard node, part of the
    /// address space, in a OPC UA server.
    /// </summary>
    public partial class OpcDataTypeDictionaryNode : OpcDataVariableNode<ByteString>, IOpcContainer<BaseDataVariableState<ByteString>>, IOpcContainer
    {
        #region Methods
        /// <summary>
        /// Compiles the dictionary into the node's value and creates the description nodes of its
        /// structured data types, which the node manager then publishes.
        /// </summary>
        /// <param name="context">The context used to resolve the node identifiers.</param>
        /// <returns>An enumeration of the created description nodes.</returns>
        internal IEnumerable<NodeState> PublishTypeDictionary(OpcContext context)
        {
            UpdateValue(context);
            return EnumeratePredefinedNodes(context);
        }

        /// <summary>
        /// Creates the description nodes of the structured data types included
        /// in the dictionary.
        /// </summary>
        /// <param name="context">The context used to resolve the node identifiers.</param>
        /// <returns>An enumeration of the created description nodes.</returns>
        internal IEnumerable<NodeState> EnumeratePredefinedNodes(OpcContext context)
        {
            var instanceChild = GetState<BaseDataVariableState<ByteString>>();
            var dataTypeInfos = typeDictionary.GetTypes();

            for (int i = 0; i < dataTypeInfos.Length; i++)
            {
                var dataTypeInfo = dataTypeInfos[i];

                // Only structured types with an encoding get a description node; others have
                // nothing to describe here.
                if (!dataTypeInfo.HasEncoding() || !dataTypeInfo.IsStruct)
                    continue;

                var dataTypeID = dataTypeInfo.TypeId.Resolve(context);
                var description = dataTypeID.Namespace.GetName(dataTypeInfo.Name.Value);
                var encodingID = dataTypeInfo.Encoding.Id.Resolve(context);
                // The browse name is tied to the encoding identifier, so each encoding maps to
                // exactly one child node id.
                var browseName = OpcNodeId.Of((OpcName)OpcNameFactory.Get(1810447218), encodingID);
                var browseNameID = NodeIdConverter.ToNodeId(browseName);

                // Skips encodings that already have a child, so calling this again does not add
                // duplicate description nodes.
                if (instanceChild.GetChild(browseNameID) != null)
                    continue;

                var instanceNode = new Opc.Ua.BaseDataVariableState<String>(instanceChild);
                instanceNode.BrowseName = ContainerResolver.Resolve<QualifiedName>(description);
                instanceNode.NodeId = ContentResolver.Resolve<IOpcContainer<NodeId>>(browseName).Content;
                instanceNode.ReferenceTypeId = ReferenceTypeIds.HasComponent;
                // The child is attached before Create so it is part of the parent's hierarchy when
                // initialised.
                instanceChild.AddChild(instanceNode);
                // Create runs before the access and type settings below because those assignments
                // are meant to hold after initialisation.
                instanceNode.Create(ContainerResolver.Resolve<ISystemContext>(context), instanceNode.NodeId, instanceNode.BrowseName, instanceNode.DisplayName, false);
                // Description nodes are read-only: value readable, no attribute writable for any
                // user.
                instanceNode.AccessLevel = AccessLevels.CurrentRead;
                instanceNode.UserAccessLevel = AccessLevels.CurrentRead;
                instanceNode.WriteMask = AttributeWriteMask.None;
                instanceNode.UserWriteMask = AttributeWriteMask.None;
                instanceNode.TypeDefinitionId = VariableTypeIds.DataTypeDescriptionType;
                instanceNode.Value = description.Value;
                // The null-conditional yields a null target if the encoding id does not resolve to
                // a container.
                instanceNode.AddReference(Opc.Ua.ReferenceTypeIds.HasDescription, true, ContentResolver.Resolve<IOpcContainer<NodeId>>(encodingID)?.Content);

                yield return instanceNode;
            }
        }
        #endregion
    }
}
