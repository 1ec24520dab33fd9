/*
 * Presents a client-side type node as an OpcNodeTypeInfo by reading category, abstractness, write
 * access, descriptions and display name from the wrapped OpcTypeNodeInfo. Children are taken from
 * that node but filtered to drop subtype references. Each child is re-parented to the caller's
 * node as it is enumerated.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    internal class OpcClientNodeTypeInfo : OpcNodeTypeInfo
    {
        /// <summary>
        /// A second reference type code that is filtered out together with HasSubtype in
        /// Children(parent).
        /// </summary>
        private const OpcReferenceType ObsoleteHasSubtype = (OpcReferenceType)32679;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcTypeNodeInfo node;

        public OpcClientNodeTypeInfo(OpcTypeNodeInfo node, OpcClientNodeTypeSystem typeSystem)
            : base(typeSystem, node.NodeId, node.Name)
        {
            this.node = node;
        }

        /// <summary>
        /// Only this overload sets BaseType; the other constructor leaves it null.
        /// </summary>
        public OpcClientNodeTypeInfo(OpcTypeNodeInfo node, OpcNodeTypeInfo baseType, OpcClientNodeTypeSystem typeSystem)
            : this(node, typeSystem)
        {
            this.BaseType = baseType;
        }

        public override OpcNodeTypeInfo BaseType { get; }

        public override OpcNodeCategory Category
        {
            get { return this.node.Category; }
        }

        public override bool IsAbstract
        {
            get { return this.node.IsAbstract; }
        }

        public override OpcAttributeWriteAccess UserWriteAccess
        {
            // A missing attribute or value falls through the null-conditional chain to None.
            get { return this.node.Attribute(OpcAttribute.UserWriteAccess)?.Value?.As<OpcAttributeWriteAccess>() ?? OpcAttributeWriteAccess.None; }
        }

        public override OpcAttributeWriteAccess WriteAccess
        {
            get { return this.node.Attribute(OpcAttribute.WriteAccess)?.Value?.As<OpcAttributeWriteAccess>() ?? OpcAttributeWriteAccess.None; }
        }

        public override IEnumerable<IOpcNodeInfo> Children()
        {
            return Children((IOpcNodeInfo)this);
        }
        
        public override IEnumerable<OpcText> Descriptions()
        {
            var attribute = this.node.Attribute(OpcAttribute.Description);
            // Yields nothing when there is no Description attribute, otherwise exactly one item,
            // which is null when the value does not convert, since null is the passed default.
            if (attribute == null) yield break;

            var description = attribute.Value.As<OpcText>((OpcText)null);
            yield return description;
        }

        public override IEnumerable<OpcText> DisplayNames()
        {
            yield return this.node.DisplayName;
        }

        public override IEnumerable<OpcReference> References()
        {
            return base.References();
        }

        internal IEnumerable<IOpcNodeInfo> Children(IOpcNodeInfo parent)
        {
            var nodes = this.node.Children()
                                 .Select(child => new { Child = child, Reference = child.Reference })
                                 .Select(ar => new { Item = ar, Type = ar.Reference.ReferenceType })
                                 .Where(ar => ar.Type.GetValueOrDefault() != OpcReferenceType.HasSubtype &&
                                              ar.Type.GetValueOrDefault() != ObsoleteHasSubtype)
                                 .Select(ar => ar.Item.Child);

            foreach (var node in nodes)
            {
                // The parent is assigned lazily during enumeration, so each pass re-assigns it;
                // the public Children() passes this type info as the parent.
                node.InternalParent = parent;
                yield return node;
            }
        }
    }
}
