/*
 * Converts a TypeDictionary object graph into an XDocument in the OPC binary schema format.
 * ToXDocument builds the root and its documentation, then adds one Import element per directive
 * and one element per type. Each type goes through a dispatcher that picks the enumerated, opaque
 * or structured converter, and structured types emit their fields in turn. A single
 * namespace-to-prefix dictionary is threaded through every converter, and GetName may add new
 * prefixes to it, so the xmlns declarations can only be written once all types are converted. The
 * enumerated converter also modifies its input.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace Opc.Ua.Schema.Binary
{
    internal static class TypeDictionaryExtensions
    {
        /// <summary>
        /// Element names below live in this namespace; the UA namespace value is kept separately
        /// from the prefix table built per document.
        /// </summary>
        private static readonly XNamespace OpcNamespace = XNamespace.Get("http://opcfoundation.org/BinarySchema/");
        private static readonly XNamespace OpcUaNamespace = XNamespace.Get("http://opcfoundation.org/UA/");

        private static readonly XName DocumentationName = OpcNamespace.GetName("Documentation");
        private static readonly XName TypeDictionaryName = OpcNamespace.GetName("TypeDictionary");
        private static readonly XName TypeDescriptionName = OpcNamespace.GetName("TypeDescription");
        private static readonly XName ImportName = OpcNamespace.GetName("Import");
        private static readonly XName StructuredTypeName = OpcNamespace.GetName("StructuredType");
        private static readonly XName FieldName = OpcNamespace.GetName("Field");
        private static readonly XName EnumeratedTypeName = OpcNamespace.GetName("EnumeratedType");
        private static readonly XName EnumeratedValueName = OpcNamespace.GetName("EnumeratedValue");
        private static readonly XName OpaqueTypeName = OpcNamespace.GetName("OpaqueType");

        public static XDocument ToXDocument(this TypeDictionary typeDictionary)
        {
            // Maps namespace URI to prefix. Because a collection initializer calls Add, a
            // TargetNamespace equal to one of the first three URIs throws ArgumentException, and a
            // null one throws ArgumentNullException.
            var namespaces = new Dictionary<string, string>
            {
                { "http://www.w3.org/2001/XMLSchema-instance", "xsi" },
                { "http://opcfoundation.org/BinarySchema/", "opc" },
                { "http://opcfoundation.org/UA/", "ua" },
                { typeDictionary.TargetNamespace, "tns" }
            };

            var root = new XElement(TypeDictionaryName);
            root.AddDocumentation(typeDictionary.Documentation);

            // Import, Items and the Field and EnumeratedValue arrays further down are iterated
            // without null checks, so a null array throws.
            foreach (var import in typeDictionary.Import)
            {
                root.Add(import.ToXElement());
            }

            // Qualified names with an empty namespace are resolved against the target namespace,
            // so they get the "tns" prefix.
            string defaultNamespace = typeDictionary.TargetNamespace;

            foreach (var type in typeDictionary.Items)
            {
                root.Add(type.ToXElement(defaultNamespace, namespaces));
            }

            // This must run after the type loop, because GetName adds "insN" prefixes for
            // namespaces it meets while converting fields and base types. Declaring earlier would
            // leave those prefixes undeclared.
            foreach (var namespaceEntry in namespaces)
            {
                root.Add(new XAttribute(XNamespace.Xmlns + namespaceEntry.Value, namespaceEntry.Key));
            }

            root.Add(new XAttribute("TargetNamespace", typeDictionary.TargetNamespace));

            // Follows the XmlSerializer "Specified" convention: the attribute appears only when
            // its flag is set, written as the enum member's name.
            if (typeDictionary.DefaultByteOrderSpecified)
            {
                root.Add(new XAttribute("DefaultByteOrder", Enum.GetName(
                    typeof(ByteOrder),
                    typeDictionary.DefaultByteOrder)));
            }
                    
            return new XDocument(root);
        }

        private static void AddDocumentation(this XElement element, Documentation documentation)
        {
            // A null Documentation, a null Text or an empty Text adds nothing, because the
            // null-conditional yields null and null > 0 is false. AddFirst keeps Documentation as
            // the first child even when called after values or fields have been added.
            if (documentation?.Text?.Length > 0)
            {
                element.AddFirst(new XElement(DocumentationName,
                    string.Join(Environment.NewLine, documentation.Text)));
            }
        }

        /// <summary>
        /// Returns "prefix:local". For example, Foo with an empty namespace becomes "tns:Foo". An
        /// unknown namespace seen while the table holds 4 entries becomes "ins4", and the next new
        /// one becomes "ins5", because Count grows with each insert.
        /// </summary>
        private static string GetName(
            this XmlQualifiedName name,
            string defaultNamespace,
            Dictionary<string, string> namespaces)
        {
            if (name == null)
            {
                return null;
            }

            string ns = name.Namespace;

            if (ns.Length == 0)
            {
                ns = defaultNamespace;
            }

            if (!namespaces.TryGetValue(ns, out string tns))
            {
                tns = $"ins{namespaces.Count}";
                namespaces.Add(ns, tns);
            }

            return tns + ":" + name.Name;
        }

        /// <summary>
        /// Only Namespace is written; Location is not emitted.
        /// </summary>
        private static XElement ToXElement(this ImportDirective import)
        {
            return new XElement(ImportName, new XAttribute("Namespace", import.Namespace));
        }

        /// <summary>
        /// Returns null for any TypeDescription subclass not handled below. XContainer.Add ignores
        /// null, so such items are silently skipped.
        /// </summary>
        private static XElement ToXElement(
            this TypeDescription item,
            string defaultNamespace,
            Dictionary<string, string> namespaces)
        {
            XElement element = null;

            switch (item)
            {
                // EnumeratedType must be tested before OpaqueType. It derives from OpaqueType, so
                // reversing the cases would emit enums as plain opaque types.
                case EnumeratedType enumType:
                {
                    element = enumType.ToXElement(defaultNamespace, namespaces);
                    break;
                }

                case OpaqueType opaqueType:
                {
                    element = opaqueType.ToXElement(defaultNamespace, namespaces);
                    break;
                }

                case StructuredType structType:
                {
                    element = structType.ToXElement(defaultNamespace, namespaces);
                    break;
                }
            }

            if (element != null)
            {
                if (item.DefaultByteOrderSpecified)
                {
                    element.Add(new XAttribute("DefaultByteOrder", Enum.GetName(
                        typeof(ByteOrder),
                        item.DefaultByteOrder)));
                }

                // Added after the other attributes, but AddDocumentation places it as the first
                // child element.
                element.AddDocumentation(item.Documentation);
            }

            return element;
        }

        private static XElement ToXElement(
            this OpaqueType type,
            string defaultNamespace,
            Dictionary<string, string> namespaces)
        {
            var element = new XElement(OpaqueTypeName, new XAttribute("Name", type.Name));

            if (type.LengthInBitsSpecified)
            {
                element.Add(new XAttribute("LengthInBits", type.LengthInBits));
            }

            // Written only when true, as lowercase "true" to match XML boolean text.
            if (type.ByteOrderSignificant)
            {
                element.Add(new XAttribute("ByteOrderSignificant", type.ByteOrderSignificant.ToString().ToLower()));
            }

            return element;
        }

        private static XElement ToXElement(
            this EnumeratedType type,
            string defaultNamespace,
            Dictionary<string, string> namespaces)
        {
            // This changes the caller's object: afterwards LengthInBitsSpecified stays true. The
            // effect is that every enum gets a LengthInBits attribute, for example
            // LengthInBits="32" when none was set.
            if (!type.LengthInBitsSpecified)
            {
                type.LengthInBits = 32;
                type.LengthInBitsSpecified = true;
            }

            // The cast selects the OpaqueType overload; without it, overload resolution would pick
            // this method again and recurse forever. The element is then renamed, keeping Name,
            // LengthInBits and ByteOrderSignificant.
            var element = ((OpaqueType)type).ToXElement(defaultNamespace, namespaces);
            element.Name = EnumeratedTypeName;

            foreach (var value in type.EnumeratedValue)
            {
                element.Add(value.ToXElement(defaultNamespace, namespaces));
            }

            return element;
        }

        private static XElement ToXElement(
            this EnumeratedValue value,
            string defaultNamespace,
            Dictionary<string, string> namespaces)
        {
            var element = new XElement(
                EnumeratedValueName,
                new XAttribute("Name", value.Name));

            // The Value attribute is omitted unless ValueSpecified is set.
            if (value.ValueSpecified)
            {
                element.Add(new XAttribute("Value", value.Value));
            }

            element.AddDocumentation(value.Documentation);

            return element;
        }

        private static XElement ToXElement(
            this StructuredType type,
            string defaultNamespace,
            Dictionary<string, string> namespaces)
        {
            var element = new XElement(StructuredTypeName, new XAttribute("Name", type.Name));

            // BaseType is written as a prefixed name, which may register a new namespace prefix.
            if (type.BaseType != null)
            {
                string baseType = type.BaseType.GetName(defaultNamespace, namespaces);
                element.Add(new XAttribute("BaseType", baseType));
            }

            foreach (var fieldDef in type.Field)
            {
                element.Add(fieldDef.ToXElement(defaultNamespace, namespaces));
            }

            return element;
        }

        private static XElement ToXElement(
            this FieldType field,
            string defaultNamespace,
            Dictionary<string, string> namespaces)
        {
            // A null TypeName makes GetName return null, and constructing an XAttribute with a
            // null value throws ArgumentNullException.
            string typeName = field.TypeName.GetName(defaultNamespace, namespaces);

            var element = new XElement(FieldName,
                new XAttribute("Name", field.Name),
                new XAttribute("TypeName", typeName));

            if (field.SourceType != null)
            {
                string sourceType = field.SourceType.GetName(defaultNamespace, namespaces);
                element.Add(new XAttribute("SourceType", sourceType));
            }

            // A fixed Length takes precedence, so LengthField is written only when no Length is
            // specified.
            if (field.LengthSpecified)
            {
                element.Add(new XAttribute("Length", field.Length));
            }
            else if (!string.IsNullOrEmpty(field.LengthField))
            {
                element.Add(new XAttribute("LengthField", field.LengthField));
            }

            if (field.IsLengthInBytes)
            {
                element.Add(new XAttribute("IsLengthInBytes", field.IsLengthInBytes.ToString().ToLower()));
            }

            if (!string.IsNullOrEmpty(field.SwitchField))
            {
                element.Add(new XAttribute("SwitchField", field.SwitchField));
            }

            // Like the other Specified flags, SwitchOperand is written by enum name only when set;
            // SwitchValue follows the same rule independently.
            if (field.SwitchOperandSpecified)
            {
                element.Add(new XAttribute("SwitchOperand", Enum.GetName(
                    typeof(SwitchOperand),
                    field.SwitchOperand)));
            }

            if (field.SwitchValueSpecified)
            {
                element.Add(new XAttribute("SwitchValue", field.SwitchValue));
            }

            element.AddDocumentation(field.Documentation);

            return element;
        }
    }
}
