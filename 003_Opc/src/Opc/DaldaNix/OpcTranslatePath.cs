using Opc.Ua;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides a command to translate a browse path into the node ids it resolves to.
    /// </summary>
    [DebuggerDisplay("Translate.Path: {NodeId}:{Path}")]
    public class OpcTranslatePath
        : Opc.DaldaNix.Services.OpcNodeAttributeServiceCommand
    {
        private readonly OpcRelativePath path;

        /// <summary>
        /// Instantiates the command using the specified path elements starting at the root folder.
        /// </summary>
        /// <param name="pathElements">The names of the path elements.</param>
        public OpcTranslatePath(params OpcName[] pathElements)
            : this(pathElements.AsEnumerable())
        {
        }

        /// <summary>
        /// Instantiates the command using the specified path elements starting at the root folder.
        /// </summary>
        /// <param name="pathElements">The names of the path elements.</param>
        public OpcTranslatePath(IEnumerable<OpcName> pathElements)
            : this((OpcNodeId)ObjectIds.RootFolder, pathElements)
        {
        }

        /// <summary>
        /// Instantiates the command using the specified path elements starting at the specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the starting node.</param>
        /// <param name="pathElements">The names of the path elements.</param>
        public OpcTranslatePath(OpcNodeId nodeId, params OpcName[] pathElements)
            : this(nodeId, pathElements.AsEnumerable())
        {
        }

        /// <summary>
        /// Instantiates the command using the specified path elements starting at the specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the starting node.</param>
        /// <param name="pathElements">The names of the path elements.</param>
        public OpcTranslatePath(OpcNodeId nodeId, IEnumerable<OpcName> pathElements)
            : this(nodeId, new OpcRelativePath(pathElements))
        {
        }

        /// <summary>
        /// Instantiates the command using the specified path elements starting at the root folder.
        /// </summary>
        /// <param name="pathElements">The path elements.</param>
        public OpcTranslatePath(params OpcRelativePathElement[] pathElements)
            : this(pathElements.AsEnumerable())
        {
        }

        /// <summary>
        /// Instantiates the command using the specified path elements starting at the root folder.
        /// </summary>
        /// <param name="pathElements">The path elements.</param>
        public OpcTranslatePath(IEnumerable<OpcRelativePathElement> pathElements)
            : this((OpcNodeId)ObjectIds.RootFolder, pathElements.AsEnumerable())
        {
        }

        /// <summary>
        /// Instantiates the command using the specified path elements starting at the specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the starting node.</param>
        /// <param name="pathElements">The path elements.</param>
        public OpcTranslatePath(OpcNodeId nodeId, params OpcRelativePathElement[] pathElements)
            : this(nodeId, pathElements.AsEnumerable())
        {
        }

        /// <summary>
        /// Instantiates the command using the specified path elements starting at the specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the starting node.</param>
        /// <param name="pathElements">The path elements.</param>
        public OpcTranslatePath(OpcNodeId nodeId, IEnumerable<OpcRelativePathElement> pathElements)
            : this(nodeId, new OpcRelativePath(pathElements))
        {
        }

        /// <summary>
        /// Instantiates the command using the specified path string starting at the root folder.
        /// </summary>
        /// <param name="path">The path to parse.</param>
        public OpcTranslatePath(string path)
            : this((OpcNodeId)ObjectIds.RootFolder, OpcRelativePath.Parse(path))
        {
        }

        /// <summary>
        /// Instantiates the command using the specified path string starting at the specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the starting node.</param>
        /// <param name="path">The path to parse.</param>
        public OpcTranslatePath(OpcNodeId nodeId, string path)
            : this(nodeId, OpcRelativePath.Parse(path))
        {
        }

        /// <summary>
        /// Instantiates the command using the specified relative path starting at the specified node.
        /// </summary>
        /// <param name="nodeId">The identifier of the starting node.</param>
        /// <param name="path">The relative path.</param>
        public OpcTranslatePath(OpcNodeId nodeId, OpcRelativePath path)
            : base(nodeId)
        {
            // Every path is rejected before it is stored, so the Path property never returns null
            // for commands built through the public constructors.
            Guard.ThrowIfNullDeep(path, nameof(path), false);
            this.path = path;
        }

        /// <summary>
        /// Builds a command from a stack browse path, taking over its starting node and relative path.
        /// </summary>
        internal OpcTranslatePath(BrowsePath other)
        {
            Guard.ThrowIfNullDeep(other, nameof(other), false);
            // The starting node goes through SetNodeId because the base constructor taking a node
            // id is not used here.
            SetNodeId((OpcNodeId)other.StartingNode);
            this.path = new OpcRelativePath(other.RelativePath);
        }

        /// <summary>
        /// Gets the relative path to translate.
        /// </summary>
        public OpcRelativePath Path
        {
            get { return this.path; }
        }

        /// <summary>
        /// Converts the command into the stack request, resolving the node id's namespace through
        /// the given resolver first.
        /// </summary>
        internal BrowsePath ToBrowsePath(IOpcNamespaceResolver resolver)
        {
            var browsePath = new BrowsePath();

            // A command without a node id yields a browse path with a null starting node rather
            // than throwing.
            var resolvedNodeId = this.NodeId?.Resolve(resolver);
            browsePath.StartingNode = resolvedNodeId is null ? null : NodeIdConverter.ToNodeId(resolvedNodeId);
            // The relative path is handed over as its underlying stack object.
            browsePath.RelativePath = ContainerExtensions.GetContent<RelativePath>(this.Path);

            return browsePath;
        }
    }
}
