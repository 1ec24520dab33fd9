/*
 * Describes a folder object to be added. Every constructor passes FolderType as the object type to
 * the object-node base, so callers supply only the name, ids, reference and optional child nodes.
 */
using System.Diagnostics;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Add.FolderNode: {Name} (Id = {NodeId})")]
    public class OpcAddFolderNode : OpcAddObjectNode
    {
        public OpcAddFolderNode(OpcName name)
            : base(OpcObjectType.FolderType, name)
        {
        }

        /// <summary>
        /// Children arrive as a params array; a call with only a name picks the overload without
        /// children instead.
        /// </summary>
        public OpcAddFolderNode(OpcName name, params OpcAddInstanceNode[] children)
            : base(OpcObjectType.FolderType, name, children)
        {
        }

        /// <summary>
        /// Without a parent, the parent and reference defaults are left to the base constructor.
        /// </summary>
        public OpcAddFolderNode(OpcName name, OpcNodeId nodeId)
            : base(OpcObjectType.FolderType, name, nodeId)
        {
        }

        public OpcAddFolderNode(OpcName name, OpcNodeId nodeId, params OpcAddInstanceNode[] children)
            : base(OpcObjectType.FolderType, name, nodeId, children)
        {
        }

        /// <summary>
        /// When a parent is given but no reference, Organizes is used here, whereas the variable
        /// nodes in this namespace default to HasComponent.
        /// </summary>
        public OpcAddFolderNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
            : base(OpcObjectType.FolderType, name, nodeId, parentNodeId, OpcReferenceType.Organizes)
        {
        }

        public OpcAddFolderNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, params OpcAddInstanceNode[] children)
            : base(OpcObjectType.FolderType, name, nodeId, parentNodeId, OpcReferenceType.Organizes, children)
        {
        }

        public OpcAddFolderNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
            : base(OpcObjectType.FolderType, name, nodeId, parentNodeId, referenceType)
        {
        }

        public OpcAddFolderNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, params OpcAddInstanceNode[] children)
            : base(OpcObjectType.FolderType, name, nodeId, parentNodeId, referenceType, children)
        {
        }

        public OpcAddFolderNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
            : base(OpcObjectType.FolderType, name, nodeId, parentNodeId, referenceTypeId)
        {
        }

        public OpcAddFolderNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, params OpcAddInstanceNode[] children)
            : base(OpcObjectType.FolderType, name, nodeId, parentNodeId, referenceTypeId, children)
        {
        }
    }
}
