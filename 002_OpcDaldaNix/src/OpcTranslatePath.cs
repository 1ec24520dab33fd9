using System.Diagnostics;
using System.Linq;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Represents a command to translate a relative path starting at a node
    ///     into the identifiers of the nodes it refers to.
    /// </summary>
    [DebuggerDisplay("Translate.Path: {NodeId}:{Path}")]
    public class OpcTranslatePath : OpcNodeAttributeServiceCommand
    {
        /// <summary>
        ///     Identifies the <see cref="Path" /> element to translate.
        /// </summary>
        private readonly OpcRelativePath path;

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePath" /> class with
        ///     the given <paramref name="pathElements" />.
        /// </summary>
        /// <param name="pathElements">
        ///     The names that identify the OPC UA node to be translated
        ///     relative to the root folder.
        /// </param>
        public OpcTranslatePath(params OpcName[] pathElements)
            : this(pathElements.AsEnumerable())
        {
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePath" /> class with
        ///     the given <paramref name="pathElements" />.
        /// </summary>
        /// <param name="pathElements">
        ///     The names that identify the OPC UA node to be translated
        ///     relative to the root folder.
        /// </param>
        public OpcTranslatePath(System.Collections.Generic.IEnumerable<OpcName> pathElements)
            : this((OpcNodeId)Opc.Ua.ObjectIds.RootFolder, pathElements)
        {
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePath" />
        ///     class with the given <paramref name="nodeId" /> and <paramref name="pathElements" />.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the node the path starts at.
        /// </param>
        /// <param name="pathElements">
        ///     The names that identify the OPC UA node to be translated
        ///     relative to this node.
        /// </param>
        public OpcTranslatePath(OpcNodeId nodeId, params OpcName[] pathElements)
            : this(nodeId, pathElements.AsEnumerable())
        {
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePath" /> class with
        ///     the given <paramref name="nodeId" /> and <paramref name="pathElements" />.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the node the path starts at.
        /// </param>
        /// <param name="pathElements">
        ///     The names that identify the OPC UA node to be translated
        ///     relative to this node.
        /// </param>
        public OpcTranslatePath(
            OpcNodeId nodeId, 
            System.Collections.Generic.IEnumerable<OpcName> pathElements) : this(nodeId, new OpcRelativePath(pathElements))
        {
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePath" /> class with
        ///     the given <paramref name="pathElements" />.
        /// </summary>
        /// <param name="pathElements">
        ///     The <see cref="OpcRelativePathElement" /> objects that identify the OPC UA node to be translated
        ///     relative to the root folder.
        /// </param>
        public OpcTranslatePath(params OpcRelativePathElement[] pathElements)
            : this(pathElements.AsEnumerable())
        {
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePath" /> class with
        ///     the given <paramref name="pathElements" />.
        /// </summary>
        /// <param name="pathElements">
        ///     The <see cref="OpcRelativePathElement" /> objects that identify the OPC UA node to be translated
        ///     relative to the root folder.
        /// </param>
        public OpcTranslatePath(System.Collections.Generic.IEnumerable<OpcRelativePathElement> pathElements)
            : this((OpcNodeId)Opc.Ua.ObjectIds.RootFolder, pathElements.AsEnumerable())
        {
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePath" />
        ///     class with the given <paramref name="nodeId" /> and <paramref name="pathElements" />.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the node the path starts at.
        /// </param>
        /// <param name="pathElements">
        ///     The <see cref="OpcRelativePathElement" /> objects that identify the OPC UA node to be translated
        ///     relative to this node.
        /// </param>
        public OpcTranslatePath(OpcNodeId nodeId, params OpcRelativePathElement[] pathElements)
            : this(nodeId, pathElements.AsEnumerable())
        {
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePath" /> class with
        ///     the given <paramref name="nodeId" /> and <paramref name="pathElements" />.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the node the path starts at.
        /// </param>
        /// <param name="pathElements">
        ///     The <see cref="OpcRelativePathElement" /> objects that identify the OPC UA node to be translated
        ///     relative to this node.
        /// </param>
        public OpcTranslatePath(
            OpcNodeId nodeId,
            System.Collections.Generic.IEnumerable<OpcRelativePathElement> pathElements)
            : this(nodeId, new OpcRelativePath(pathElements))
        {
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePath" />
        ///     class with the given <paramref name="path" />.
        /// </summary>
        /// <param name="path">
        ///     A <see cref="System.String" /> value describing the <see cref="OpcRelativePath" />
        ///     that identifies the OPC UA node to be translated relative to the root folder.
        /// </param>
        public OpcTranslatePath(string path)
            : this((OpcNodeId)Opc.Ua.ObjectIds.RootFolder, OpcRelativePath.Parse(path))
        {
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePath" />
        ///     class with the given <paramref name="nodeId" /> and <paramref name="path" />.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the node the path starts at.
        /// </param>
        /// <param name="path">
        ///     A <see cref="System.String" /> value describing the <see cref="OpcRelativePath" />
        ///     that identifies the OPC UA node to be translated relative to this node.
        /// </param>
        public OpcTranslatePath(OpcNodeId nodeId, string path)
            : this(nodeId, OpcRelativePath.Parse(path))
        {
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePath" />
        ///     class with the given <paramref name="nodeId" /> and <paramref name="path" />.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the node the path starts at.
        /// </param>
        /// <param name="path">
        ///     The <see cref="OpcRelativePath" /> that identifies the OPC UA node to be translated
        ///     relative to this node.
        /// </param>
        public OpcTranslatePath(OpcNodeId nodeId, OpcRelativePath path)
            : base(nodeId)
        {
            // The path is required. A null path fails here, after the base has already taken
            // nodeId.
            ArgumentValidator.NotNull(path, nameof(path), false);
            this.path = path;
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePath" />
        ///     class with the given <paramref name="browsePath" />.
        /// </summary>
        /// <param name="browsePath">
        ///     A <see cref="Opc.Ua.BrowsePath" /> value providing the node the path starts at.
        /// </param>
        internal OpcTranslatePath(Opc.Ua.BrowsePath browsePath)
        {
            ArgumentValidator.NotNull(browsePath, nameof(browsePath), false);
            base.SetNodeId((OpcNodeId)browsePath.StartingNode);
            this.path = new OpcRelativePath(browsePath.RelativePath);
        }

        /// <summary>
        ///     Gets the <see cref="OpcRelativePath" /> that identifies the OPC UA node to be translated
        ///     relative to this node.
        /// </summary>
        public OpcRelativePath Path => path;

        /// <summary>
        /// The starting node is resolved through resolver so its namespace matches the target. A
        /// null at any step of the chain gives a null StartingNode instead of throwing.
        /// </summary>
        internal Opc.Ua.BrowsePath ToBrowsePath(IOpcNamespaceResolver resolver)
        {
            return new Opc.Ua.BrowsePath()
            {
                StartingNode = NodeId?.Resolve(resolver)?.ToNodeId(),
                RelativePath = Path.ContentOrDefault(),
            };
        }
    }
}
