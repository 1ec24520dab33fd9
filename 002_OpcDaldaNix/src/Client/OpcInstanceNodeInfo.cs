using System;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Specifies a type definition node and instance declaration node from the address space of an OPC server.
    /// </summary>
    public abstract class OpcInstanceNodeInfo : OpcNodeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcTypeNodeInfo typeDefinition;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcInstanceNodeInfo"/> class.
        /// </summary>
        protected OpcInstanceNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription reference)
            : base(context, reference)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcInstanceNodeInfo"/> class.
        /// </summary>
        protected OpcInstanceNodeInfo(OpcNodeInfo source, OpcReferenceDescription reference)
            : base(source, reference)
        {
        }

        /// <summary>
        /// Gets the type definition node of the instance node.
        /// </summary>
        public OpcTypeNodeInfo TypeDefinition
        {
            get
            {
                // The type definition is resolved once and cached; a null result is not cached, so
                // an unresolved lookup repeats on every access.
                if (this.typeDefinition == null)
                {
                    var referenceTypeIds = Context.ReferenceTypeIds;

                    // Only objects and variables have a type definition; the instance category
                    // maps to the matching type category and anything else yields null.
                    var category = Category;
                    if (category == OpcNodeCategory.Object)
                    {
                        category = OpcNodeCategory.ObjectType;
                    }
                    else if (category == OpcNodeCategory.Variable)
                    {
                        category = OpcNodeCategory.VariableType;
                    }
                    else
                    {
                        category = OpcNodeCategory.Unspecified;
                    }

                    if (category != OpcNodeCategory.Unspecified)
                    {
                        OpcNodeInfo browseInfo = this;

                        var referenceType = OpcReferenceType.HasTypeDefinition;

                        // Reuses this node's children when the browse context already followed
                        // HasTypeDefinition; otherwise browses the node again along that
                        // reference.
                        if (!referenceTypeIds.Contains(OpcReferenceTypes.HasTypeDefinition))
                        {
                            browseInfo = Context.Client.BrowseNode(NodeId, referenceType);
                        }

                        this.typeDefinition = browseInfo.Children(category).FirstOrDefault() as OpcTypeNodeInfo;
                    }
                }

                return this.typeDefinition;
            }
        }

        /// <summary>
        /// Gets the NodeId of the type definition of the instance node.
        /// </summary>
        public OpcNodeId TypeDefinitionId
        {
            get
            {
                var typeNodeInfo = TypeDefinition;

                return typeNodeInfo?.NodeId;
            }
        }
    }
}
