using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using Opc.Ua;
namespace Opc.DaldaNix
{
    /// <summary>Represents a relative path element.</summary>
    public class OpcRelativePathElement : IOpcContainer<RelativePathElement>, IOpcContainer
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly RelativePathElement content;

        /// <summary>
        /// Worked out once when the object is built and never updated. It gives the name for a
        /// built-in reference type id, or the name read from parsed text.
        /// </summary>
        private readonly OpcName referenceTypeName;

        /// <summary>Initializes a new instance of the <see cref="Opc.DaldaNix.OpcRelativePathElement" /> class for the given <paramref name="name" />.</summary>
        /// <param name="name">The name of the path element.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para>The value of <paramref name="name" /> is null.</para>
        /// </exception>
        public OpcRelativePathElement(OpcName name)
        : this(name, OpcReferenceType.HierarchicalReferences)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="Opc.DaldaNix.OpcRelativePathElement" /> class for the given <paramref name="name" />, and the specified reference type as <see cref="Opc.DaldaNix.OpcReferenceType" />.</summary>
        /// <param name="name">The name of the path element.</param>
        /// <param name="referenceType">The reference type to use for navigating between the source and destination node.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para>The value of <paramref name="name" /> is null.</para>
        /// </exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <para>The value of <paramref name="referenceType" /> is not supported.</para>
        /// </exception>
        public OpcRelativePathElement(OpcName name, OpcReferenceType referenceType)
        : this()
        {
            // The private constructor runs first, so the element already has IsInverse false and
            // IncludeSubtypes true before the name and type are set.
            Guard.ThrowIfNullDeep(name, "name", false);
            this.content.TargetName = ContainerExtensions.GetContent<QualifiedName>(name);
            // Asks OpcReferenceTypes for the node id; a reference type that is not supported
            // throws there.
            this.content.ReferenceTypeId = NodeIdConverter.ToNodeId(OpcReferenceTypes.GetNodeId(referenceType));
            // The name is looked up from the id just stored, which is why this line must stay
            // after the previous one.
            this.referenceTypeName = OpcReferenceTypes.GetReferenceTypeName(this.ReferenceTypeId);
        }

        internal OpcRelativePathElement(RelativePathElement content)
        {
            Guard.ThrowIfNullDeep(content, "content", false);
            this.content = content;
            // The name is looked up from the id already in the stack element, so a custom
            // reference type may give no name.
            this.referenceTypeName = OpcReferenceTypes.GetReferenceTypeName(this.ReferenceTypeId);
        }

        internal OpcRelativePathElement(RelativePathFormatter.Element data) : this()
        {
            Guard.ThrowIfNullDeep(data, "data", false);
            this.content.TargetName = data.TargetName;
            this.content.IncludeSubtypes = data.IncludeSubtypes;
            // Direction is set by the element kind alone. Only the inverse kind sets IsInverse.
            this.content.IsInverse = (data.ElementType == RelativePathFormatter.ElementType.InverseReference);
            if (data.ElementType == RelativePathFormatter.ElementType.AnyComponent)
            {
                // The "any component" kind maps to Aggregates and the "any hierarchical" kind to
                // HierarchicalReferences. These match the '.' and '/' shortcuts that ToString
                // writes.
                this.content.ReferenceTypeId = ReferenceTypeIds.Aggregates;
            }
            else if (data.ElementType == RelativePathFormatter.ElementType.AnyHierarchical)
            {
                this.content.ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences;
            }
            else if (data.ReferenceTypeName != null)
            {
                // Only names of built-in reference types are resolved. For any other name the id
                // is left unset, but the name itself is still kept below.
                OpcReferenceType? referenceType = OpcReferenceTypes.GetReferenceType((OpcName)data.ReferenceTypeName);
                if (referenceType.HasValue)
                {
                    this.content.ReferenceTypeId = NodeIdConverter.ToNodeId(OpcReferenceTypes.GetNodeId(referenceType.Value));
                }
            }
            // The parsed name wins over the lookup, so an unresolved reference type name can still
            // be written back out.
            this.referenceTypeName = data.ReferenceTypeName != null ? (OpcName)data.ReferenceTypeName : OpcReferenceTypes.GetReferenceTypeName(this.ReferenceTypeId);
        }

        private OpcRelativePathElement() : this(new RelativePathElement())
        {
            // These are the defaults: forward direction, with subtypes included.
            this.content.IsInverse = false;
            this.content.IncludeSubtypes = true;
        }

        /// <summary>Gets the reference direction to use for navigating between the source and destination node.</summary>
        /// <value>The <see cref="Opc.DaldaNix.OpcReferenceDirection" /> value of this path element.</value>
        public OpcReferenceDirection Direction
        {
            get
            {
                if (!this.content.IsInverse)
                {
                    return OpcReferenceDirection.ParentToChild;
                }
                return OpcReferenceDirection.ChildToParent;
            }
        }

        /// <summary>Gets a value indicating whether to use subtypes of the reference type with the <see cref="P:Opc.DaldaNix.OpcRelativePathElement.ReferenceType" /> property.</summary>
        /// <value>true, if the sub types of the reference type are included; otherwise, false.</value>
        public bool IncludeSubtypes
        {
            get
            {
                return this.content.IncludeSubtypes;
            }
        }

        /// <summary>Gets the name of the path element.</summary>
        /// <value>An <see cref="Opc.DaldaNix.OpcName" /> value that identifies the element in path.</value>
        public OpcName Name
        {
            get
            {
                return (OpcName)this.content.TargetName;
            }
        }

        /// <summary>Gets the reference type to use for navigating between the source and destination node.</summary>
        /// <value>The <see cref="Opc.DaldaNix.OpcReferenceType" /> value of <see cref="!:ReferenceTypeId" />, if it is a builtin reference type; otherwise, null.</value>
        public OpcReferenceType? ReferenceType
        {
            get
            {
                // The null-conditional guards the cast when content is missing. The result is null
                // for ids that are not built-in.
                return OpcReferenceTypes.GetReferenceType((OpcNodeId)this.content?.ReferenceTypeId);
            }
        }

        /// <summary>Gets the identifier of the reference type to use for navigating between the source and destination node.</summary>
        /// <value>An <see cref="Opc.DaldaNix.OpcNodeId" /> value containing the reference type identifier of this path element.</value>
        public OpcNodeId ReferenceTypeId
        {
            get
            {
                return (OpcNodeId)this.content.ReferenceTypeId;
            }
        }

        /// <summary>Gets the name of the referencing type to use for navigating between the source and destination node.</summary>
        /// <value>An <see cref="Opc.DaldaNix.OpcName" /> value if the name can be resolved from the <see cref="!:ReferenceTypeId" />; otherwise, null.</value>
        public OpcName ReferenceTypeName
        {
            get
            {
                return referenceTypeName;
            }
        }

        RelativePathElement IOpcContainer<RelativePathElement>.Content
        {
            get
            {
                return this.content;
            }
        }

        object IOpcContainer.Content
        {
            get
            {
                return this.content;
            }
        }

        private static void EncodeName(StringBuilder builder, string name)
        {
            RelativePathFormatter.Element.EncodeName(builder, name);
        }

        /// <summary>Converts the value of this path element to its equivalent string representation.</summary>
        /// <returns>The string representation of the value of this relative path element.</returns>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            OpcReferenceType? referenceType = ReferenceType;
            OpcName opcName = ReferenceTypeName;
            if (referenceType.HasValue && !this.content.IsInverse && this.content.IncludeSubtypes)
            {
                OpcReferenceType? opcReferenceType = referenceType;
                OpcReferenceType opcReferenceType2 = OpcReferenceType.HierarchicalReferences;
                // Plain hierarchical and aggregates references are written as the one-character
                // shortcuts '/' and '.', with no bracket part. These shortcuts do not record the
                // subtype or inverse flags.
                if ((opcReferenceType.GetValueOrDefault() == opcReferenceType2) & opcReferenceType.HasValue)
                {
                    stringBuilder.Append('/');
                    opcName = null;
                }
                else
                {
                    opcReferenceType = referenceType;
                    opcReferenceType2 = OpcReferenceType.Aggregates;
                    if ((opcReferenceType.GetValueOrDefault() == opcReferenceType2) & opcReferenceType.HasValue)
                    {
                        stringBuilder.Append('.');
                        opcName = null;
                    }
                }
            }
            if (opcName != null)
            {
                // Bracket syntax. '#' means subtypes are excluded and '!' means the inverse
                // direction. A prefix such as "2:" is written only for names outside namespace 0.
                stringBuilder.Append('<');
                if (!this.content.IncludeSubtypes)
                {
                    stringBuilder.Append('#');
                }
                if (this.content.IsInverse)
                {
                    stringBuilder.Append('!');
                }
                // Namespace 0 names are written without a prefix. For example, namespace 3 with
                // the name "Foo" is written as "<3:Foo>".
                if (opcName.NamespaceIndex != 0)
                {
                    stringBuilder.Append(opcName.NamespaceIndex);
                    stringBuilder.Append(':');
                }
                // Escapes reserved characters using the stack formatter's rules, so the text can
                // be parsed again by Parse.
                OpcRelativePathElement.EncodeName(stringBuilder, opcName.Value);
                stringBuilder.Append('>');
            }
            OpcName opcName2 = Name;
            if (opcName2 != null)
            {
                if (opcName2.NamespaceIndex != 0)
                {
                    stringBuilder.Append(opcName2.NamespaceIndex);
                    stringBuilder.Append(':');
                }
                OpcRelativePathElement.EncodeName(stringBuilder, opcName2.Value);
            }
            return stringBuilder.ToString();
        }

        internal RelativePathFormatter.Element ToFormatterElement()
        {
            RelativePathFormatter.Element element = new RelativePathFormatter.Element();
            element.TargetName = this.content.TargetName;
            element.IncludeSubtypes = this.content.IncludeSubtypes;
            // The stored referenceTypeName is used, so a custom type name kept from parsing is
            // written back out.
            element.ReferenceTypeName = ContainerExtensions.GetContent<QualifiedName>(this.referenceTypeName);
            if (this.content.IsInverse)
            {
                element.ElementType = RelativePathFormatter.ElementType.InverseReference;
            }
            else
            {
                element.ElementType = RelativePathFormatter.ElementType.ForwardReference;
            }
            // The shortcut kinds are used only for forward elements that include subtypes, since
            // the shortcut syntax cannot carry either flag.
            if (!this.content.IsInverse && this.content.IncludeSubtypes)
            {
                OpcReferenceType? referenceType = ReferenceType;
                OpcReferenceType? opcReferenceType = referenceType;
                OpcReferenceType opcReferenceType2 = OpcReferenceType.HierarchicalReferences;
                if ((opcReferenceType.GetValueOrDefault() == opcReferenceType2) & opcReferenceType.HasValue)
                {
                    element.ElementType = RelativePathFormatter.ElementType.AnyHierarchical;
                }
                else
                {
                    opcReferenceType = referenceType;
                    opcReferenceType2 = OpcReferenceType.Aggregates;
                    if ((opcReferenceType.GetValueOrDefault() == opcReferenceType2) & opcReferenceType.HasValue)
                    {
                        element.ElementType = RelativePathFormatter.ElementType.AnyComponent;
                    }
                }
            }
            return element;
        }
    }
}
