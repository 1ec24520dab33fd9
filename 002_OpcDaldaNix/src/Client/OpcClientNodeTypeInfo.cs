/*
 * Wraps a type node that the client loaded so it can be read as a node type description. Category,
 * abstractness, write access, names and descriptions are read from the wrapped node on every
 * access. Children are the wrapped node's children reached through references other than subtype
 * links, and each one gets this type info as its parent.
 */
namespace Opc.DaldaNix.Client
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    internal class OpcClientNodeTypeInfo :
        OpcNodeTypeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcTypeNodeInfo node;

        public OpcClientNodeTypeInfo(
            OpcTypeNodeInfo node,
            OpcClientNodeTypeSystem typeSystem) :
            base(typeSystem, node.NodeId, node.Name)
        {
            this.node = node;
        }

        /// <summary>
        /// Only this overload sets a base type. The other constructor leaves BaseType null.
        /// </summary>
        public OpcClientNodeTypeInfo(
            OpcTypeNodeInfo node,
            OpcNodeTypeInfo baseType,
            OpcClientNodeTypeSystem typeSystem) :
            this(node, typeSystem)
        {
            this.BaseType = baseType;
        }

        public override OpcNodeTypeInfo BaseType
        {
            get;
        }

        public override OpcNodeCategory Category => this.node.Category;

        public override Boolean IsAbstract => this.node.IsAbstract;

        /// <summary>
        /// If the attribute or its value is missing, the result falls back to None rather than
        /// null.
        /// </summary>
        public override OpcAttributeWriteAccess UserWriteAccess =>
            this.node.Attribute(OpcAttribute.UserWriteAccess)?.Value?.As<OpcAttributeWriteAccess>() ?? OpcAttributeWriteAccess.None;

        public override OpcAttributeWriteAccess WriteAccess =>
            this.node.Attribute(OpcAttribute.WriteAccess)?.Value?.As<OpcAttributeWriteAccess>() ?? OpcAttributeWriteAccess.None;

        public override IEnumerable<IOpcNodeInfo> Children() =>
            this.Children(this);

        /// <summary>
        /// The query is lazy. Children are filtered and their parent is assigned only while the
        /// caller enumerates, and again on each new enumeration.
        /// </summary>
        internal IEnumerable<IOpcNodeInfo> Children(IOpcNodeInfo parent)
        {
            // Excludes HasSubtype references and a second reference type given as a cast numeric
            // value. Every other reference yields its child node.
            IEnumerable<OpcNodeInfo> references = from child in this.node.Children()
                                                  let reference = child.Reference
                                                  let referenceType = reference.ReferenceType
                                                  where referenceType != OpcReferenceType.HasSubtype &&
                                                        referenceType != ((OpcReferenceType)32679)
                                                  select child.Child();

            foreach (OpcNodeInfo node in references)
            {
                node.InternalParent = parent;
                yield return node;
            }
        }

        public override IEnumerable<OpcText> Descriptions()
        {
            OpcAttributeInfo attribute = this.node.Attribute(OpcAttribute.Description);

            // Yields nothing when there is no Description attribute, so callers get an empty
            // sequence, not a null entry.
            if (attribute != null)
                yield return attribute.Value.As<OpcText>(null);
        }

        public override IEnumerable<OpcText> DisplayNames()
        {
            yield return this.node.DisplayName;
        }

        public override IEnumerable<OpcReference> References() =>
            base.References();
    }
}
