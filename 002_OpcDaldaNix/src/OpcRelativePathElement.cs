using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents a path element of a relative OPC path.
    /// </summary>
    public class OpcRelativePathElement : IOpcContainer<Opc.Ua.RelativePathElement> {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly Opc.Ua.RelativePathElement content;

        /// <summary>
        /// Stored separately because a parsed element may name a reference type that does not map
        /// to a known node-ID; printing then still shows the name as written.
        /// </summary>
        private readonly OpcName referenceTypeName;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcRelativePathElement"/> class.
        /// </summary>
        /// <param name="name">The element name.</param>
        public OpcRelativePathElement(OpcName name) : this(name, OpcReferenceType.HierarchicalReferences) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcRelativePathElement"/> class.
        /// </summary>
        /// <param name="name">The element name.</param>
        /// <param name="referenceType">The element reference type.</param>
        public OpcRelativePathElement(OpcName name, OpcReferenceType referenceType) : this() {
            ArgumentGuard.NotNull(name, nameof(name), false);

            this.content.TargetName = OpcContainerExtensions.ContentOrDefault<Opc.Ua.QualifiedName>(name);
            this.content.ReferenceTypeId = NodeIdExtensions.ToNodeId(OpcReferenceTypes.GetNodeId(referenceType));
            // Looked up once at construction and kept, so ReferenceTypeName stays fixed even if
            // the native element is changed later.
            this.referenceTypeName = OpcReferenceTypes.GetReferenceTypeName(this.ReferenceTypeId);
        }

        internal OpcRelativePathElement(Opc.Ua.RelativePathElement content) {
            ArgumentGuard.NotNull(content, nameof(content), false);

            this.content = content;
            this.referenceTypeName = OpcReferenceTypes.GetReferenceTypeName(this.ReferenceTypeId);
        }

        /// <summary>
        /// Converts the formatter's element kinds: "any component" maps to Aggregates and "any
        /// hierarchical" to HierarchicalReferences. An unknown named type leaves the reference type
        /// ID unset, while the name is still kept for display.
        /// </summary>
        internal OpcRelativePathElement(Opc.Ua.RelativePathFormatter.Element content) : this() {
            ArgumentGuard.NotNull(content, nameof(content), false);

            this.content.TargetName = content.TargetName;
            this.content.IncludeSubtypes = content.IncludeSubtypes;
            this.content.IsInverse = content.ElementType == Opc.Ua.RelativePathFormatter.ElementType.InverseReference;

            if (content.ElementType == Opc.Ua.RelativePathFormatter.ElementType.AnyComponent) {
                this.content.ReferenceTypeId = Opc.Ua.ReferenceTypeIds.Aggregates;
            }
            else if (content.ElementType == Opc.Ua.RelativePathFormatter.ElementType.AnyHierarchical) {
                this.content.ReferenceTypeId = Opc.Ua.ReferenceTypeIds.HierarchicalReferences;
            }
            else if ((object)content.ReferenceTypeName != null) {
                var elementReferenceType = OpcReferenceTypes.GetReferenceType((OpcName)content.ReferenceTypeName);

                if (elementReferenceType != null) {
                    this.content.ReferenceTypeId = NodeIdExtensions.ToNodeId(OpcReferenceTypes.GetNodeId((OpcReferenceType)elementReferenceType));
                }
            }

            this.referenceTypeName = (object)content.ReferenceTypeName != null
                ? (OpcName)content.ReferenceTypeName
                : OpcReferenceTypes.GetReferenceTypeName(this.ReferenceTypeId);
        }

        /// <summary>
        /// Defaults match a plain forward path step that includes subtypes.
        /// </summary>
        private OpcRelativePathElement() : this(new Opc.Ua.RelativePathElement()) {
            this.content.IsInverse = false;
            this.content.IncludeSubtypes = true;
        }


        /// <summary>
        /// Gets the element reference type direction.
        /// </summary>
        /// <value>The element reference type direction.</value>
        public OpcReferenceDirection Direction => this.content.IsInverse ? OpcReferenceDirection.ChildToParent : OpcReferenceDirection.ParentToChild;

        /// <summary>Gets a value indicating whether include subtypes of the reference type.</summary>
        /// <value>True, if include subtypes of the reference type; otherwise, false.</value>
        public Boolean IncludeSubtypes => this.content.IncludeSubtypes;

        /// <summary>
        /// Gets the element name.
        /// </summary>
        /// <value>The element name.</value>
        public OpcName Name => this.content.TargetName;
        /// <summary>
        /// Gets the element reference type.
        /// </summary>
        /// <value>The element reference type.</value>
        public OpcReferenceType? ReferenceType => OpcReferenceTypes.GetReferenceType(this.content?.ReferenceTypeId);

        /// <summary>
        /// Gets the element reference type node-ID.
        /// </summary>
        /// <value>The element reference type node-ID.</value>
        public OpcNodeId ReferenceTypeId => this.content.ReferenceTypeId;

        public OpcName ReferenceTypeName => this.referenceTypeName;

        Opc.Ua.RelativePathElement IOpcContainer<Opc.Ua.RelativePathElement>.Content => this.content;

        Object IOpcContainer.Content => this.content;


        private static void EncodeName(StringBuilder builder, String name) {
            Opc.Ua.RelativePathFormatter.Element.EncodeName(builder, name);
        }

        /// <summary>
        /// Returns a <see cref="System.String"></see> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"></see> that represents this instance.</returns>
        public override String ToString() {
            // Known short forms print as a '/' or '.' prefix with no type name, only for forward
            // references that include subtypes. Any other element prints as <#!ns:Name>, where '#'
            // means subtypes are excluded, '!' means inverse, and the namespace prefix appears only
            // when it is not zero.
            var pathBuilder = new StringBuilder();
            OpcName targetName;

            var referenceType = this.ReferenceType;
            var referenceTypeNameText = this.ReferenceTypeName;

            if (referenceType != null && !this.content.IsInverse && this.content.IncludeSubtypes) {
                switch (referenceType) {
                    case OpcReferenceType.HierarchicalReferences: {
                            pathBuilder.Append('/');
                            referenceTypeNameText = null;
                            break;
                        }
                    case OpcReferenceType.Aggregates: {
                            pathBuilder.Append('.');
                            referenceTypeNameText = null;
                            break;
                        }
                }
            }

            if (referenceTypeNameText != null) {
                pathBuilder.Append('<');

                if (!this.content.IncludeSubtypes) {
                    pathBuilder.Append('#');
                }

                if (this.content.IsInverse) {
                    pathBuilder.Append('!');
                }

                if (referenceTypeNameText.NamespaceIndex != 0) {
                    pathBuilder.Append(referenceTypeNameText.NamespaceIndex);
                    pathBuilder.Append(':');
                }

                EncodeName(pathBuilder, referenceTypeNameText.Value);

                pathBuilder.Append('>');
            }

            if ((targetName = this.Name) != null) {
                if (targetName.NamespaceIndex != 0) {
                    pathBuilder.Append(targetName.NamespaceIndex);
                    pathBuilder.Append(':');
                }

                EncodeName(pathBuilder, targetName.Value);
            }

            return pathBuilder.ToString();
        }

        /// <summary>
        /// The short element kinds are chosen only for forward references that include subtypes;
        /// otherwise the element keeps the explicit forward or inverse kind along with the type
        /// name.
        /// </summary>
        internal Opc.Ua.RelativePathFormatter.Element ToFormatterElement() {
            var content = new Opc.Ua.RelativePathFormatter.Element();

            content.TargetName = this.content.TargetName;
            content.IncludeSubtypes = this.content.IncludeSubtypes;
            content.ReferenceTypeName = OpcContainerExtensions.ContentOrDefault<Opc.Ua.QualifiedName>(this.ReferenceTypeName);

            if (this.content.IsInverse) {
                content.ElementType = Opc.Ua.RelativePathFormatter.ElementType.InverseReference;
            }
            else {
                content.ElementType = Opc.Ua.RelativePathFormatter.ElementType.ForwardReference;
            }

            if (!this.content.IsInverse && this.content.IncludeSubtypes) {
                var referenceType = this.ReferenceType;

                if (referenceType == OpcReferenceType.HierarchicalReferences) {
                    content.ElementType = Opc.Ua.RelativePathFormatter.ElementType.AnyHierarchical;
                }
                else if (referenceType == OpcReferenceType.Aggregates) {
                    content.ElementType = Opc.Ua.RelativePathFormatter.ElementType.AnyComponent;
                }
            }

            return content;
        }

    }
}
