using System;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides basic information about an instance node.
    /// </summary>
    public abstract class OpcInstanceNodeInfo : OpcNodeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcTypeNodeInfo _typeDefinition;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcInstanceNodeInfo"/> class.
        /// </summary>
        /// <param name="context">
        /// An <see cref="OpcBrowseNodeContext"/> that is associated with this
        /// <see cref="OpcNodeInfo"/> instance.
        /// </param>
        /// <param name="reference">
        /// An <see cref="OpcReferenceDescription"/> that provides information about the node.
        /// </param>
        protected OpcInstanceNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription reference) : base(context, reference)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcInstanceNodeInfo"/> class.
        /// </summary>
        /// <param name="source">
        /// An <see cref="OpcNodeInfo"/> that provides initial values.
        /// </param>
        /// <param name="reference">
        /// An <see cref="OpcReferenceDescription"/> that provides information about the node.
        /// </param>
        protected OpcInstanceNodeInfo(OpcNodeInfo source, OpcReferenceDescription reference) : base(source, reference)
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets the information about the type definition of this node.
        /// </summary>
        /// <value>
        /// A <see cref="OpcTypeNodeInfo"/> that contains the information about the type
        /// definition of this node.
        /// </value>
        public OpcTypeNodeInfo TypeDefinition
        {
            get
            {
                // The type definition is looked up once and cached; a null result is not cached,
                // so a failed lookup is retried on the next access.
                if (_typeDefinition == null)
                {
                    var context = Context;

                    var kind = Category;

                    // Only objects and variables have type definitions; for any other category the
                    // lookup is skipped and the property stays null.
                    var explicitType =
                        kind == OpcNodeCategory.Object ? OpcNodeCategory.ObjectType :
                        kind == OpcNodeCategory.Variable ? OpcNodeCategory.VariableType :
                        OpcNodeCategory.Unspecified;

                    if (explicitType != OpcNodeCategory.Unspecified)
                    {
                        var explicitReference = OpcReferenceType.HasTypeDefinition;
                        var implicitReference = OpcReferenceTypes.HasTypeDefinition;

                        // When the browse that produced this node already followed
                        // HasTypeDefinition references, the children are read from this node;
                        // otherwise a separate browse call to the server is made.
                        var referenceInfo =
                            context.ReferenceTypeIds.Contains(implicitReference) ?
                            (OpcNodeInfo)this :
                            context.Client.BrowseNode(NodeId, explicitReference);

                        // If the first child of the type category is not a type node, the result
                        // is null rather than an exception.
                        _typeDefinition = referenceInfo
                            .Children(explicitType)
                            .FirstOrDefault() as OpcTypeNodeInfo;
                    }
                }

                return _typeDefinition;
            }
        }

        /// <summary>
        /// Gets the <b>NodeId</b> of the type definition node associated with this node.
        /// </summary>
        /// <value>
        /// An <see cref="OpcNodeId"/> that contains the NodeID of the type definition node.
        /// </value>
        public OpcNodeId TypeDefinitionId
        {
            // Null when no type definition could be resolved.
            get { return TypeDefinition?.NodeId; }
        }

        #endregion
    }
}
