// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Opc.Ua
{
    public partial class Range
    {
        public Range() { }

        public Range(double high, double low)
        {
            High = high;
            Low = low;
        }

        /// <summary>The width of the range.</summary>
        public double Magnitude => Math.Abs(High - Low);
    }

    public partial class ContentFilter
    {
        /// <summary>
        /// Inserts an element with the operator and operands as the filter's root (element 0): filter
        /// operands are taken as they are, elements of this filter become element operands, anything
        /// else a literal; the element operands already in the filter move up by one.
        /// </summary>
        public ContentFilterElement Push(FilterOperator op, params object[] operands)
        {
            var element = new ContentFilterElement { FilterOperator = op };
            foreach (var operand in operands ?? new object[0])
            {
                if (operand is FilterOperand filterOperand)
                    element.FilterOperands.Add(new ExtensionObject(filterOperand));
                else if (operand is ContentFilterElement child)
                    element.FilterOperands.Add(new ExtensionObject(new ElementOperand { Index = (uint)Elements.IndexOf(child) }));
                else
                    element.FilterOperands.Add(new ExtensionObject(new LiteralOperand { Value = new Variant(operand) }));
            }
            Elements.Insert(0, element);
            foreach (var moved in Elements.SelectMany(item => item.FilterOperands).Select(operand => operand?.Body).OfType<ElementOperand>().Distinct())
                moved.Index++;
            return element;
        }
    }

    public partial class ContentFilterElement
    {
        /// <summary>The operands held in the extension objects; other bodies give null entries.</summary>
        public FilterOperand[] GetOperands() => FilterOperands.Select(operand => operand?.Body as FilterOperand).ToArray();

        public void SetOperands(IEnumerable<FilterOperand> operands)
        {
            FilterOperands = new ExtensionObjectCollection(operands.Select(operand => new ExtensionObject(operand)));
        }
    }

    public partial class SimpleAttributeOperand
    {
        /// <summary>Parses a browse path such as "/2:Name/Other" ('&amp;' escapes '/').</summary>
        public static QualifiedNameCollection Parse(string browsePath)
        {
            var names = new QualifiedNameCollection();
            if (string.IsNullOrEmpty(browsePath)) return names;
            var name = new StringBuilder();
            for (int i = 0; i <= browsePath.Length; i++)
            {
                if (i == browsePath.Length || browsePath[i] == '/')
                {
                    if (i > 0) names.Add(QualifiedName.Parse(name.ToString()));
                    name.Clear();
                }
                else if (browsePath[i] == '&' && i + 1 < browsePath.Length) name.Append(browsePath[++i]);
                else name.Append(browsePath[i]);
            }
            return names;
        }

        /// <summary>Formats a browse path as "/name/name", escaping '/' and '&amp;' with '&amp;'.</summary>
        public static string Format(IList<QualifiedName> browsePath)
        {
            var text = new StringBuilder();
            foreach (var name in browsePath ?? new QualifiedName[0])
            {
                text.Append('/');
                foreach (char ch in name?.ToString() ?? "")
                {
                    if (ch == '/' || ch == '&') text.Append('&');
                    text.Append(ch);
                }
            }
            return text.ToString();
        }
    }

    public partial class RelativePath
    {
        // The standard reference types a path names by their browse names.
        private static readonly string[] s_names = { "References", "NonHierarchicalReferences", "HierarchicalReferences", "HasChild", "Organizes", "HasEventSource", "HasModellingRule", "HasEncoding", "HasDescription", "HasTypeDefinition", "GeneratesEvent", null, null, "Aggregates", "HasSubtype", "HasProperty", "HasComponent", "HasNotifier", "HasOrderedComponent" };

        /// <summary>Parses the text form of a relative path (Part 4, A.2); reference types are standard ones.</summary>
        public static RelativePath Parse(string browsePath, ITypeTable typeTree)
        {
            var path = new RelativePath();
            foreach (var element in RelativePathFormatter.Parse(browsePath).Elements)
            {
                var item = new RelativePathElement { TargetName = element.TargetName, IncludeSubtypes = element.IncludeSubtypes };
                switch (element.ElementType)
                {
                    case RelativePathFormatter.ElementType.AnyHierarchical: item.ReferenceTypeId = new NodeId(33u); break;
                    case RelativePathFormatter.ElementType.AnyComponent: item.ReferenceTypeId = new NodeId(44u); break;
                    default:
                        int index = element.ReferenceTypeName.NamespaceIndex == 0 ? Array.IndexOf(s_names, element.ReferenceTypeName.Name) : -1;
                        if (index < 0) throw new ServiceResultException(StatusCodes.BadSyntaxError, "Unknown reference type: " + element.ReferenceTypeName);
                        item.ReferenceTypeId = new NodeId((uint)(31 + index));
                        item.IsInverse = element.ElementType == RelativePathFormatter.ElementType.InverseReference;
                        break;
                }
                path.Elements.Add(item);
            }
            return path;
        }

        /// <summary>Formats the path in its text form (Part 4, A.2).</summary>
        public string Format(ITypeTable typeTree)
        {
            var formatter = new RelativePathFormatter();
            foreach (var element in Elements)
            {
                var item = new RelativePathFormatter.Element { TargetName = element.TargetName, IncludeSubtypes = element.IncludeSubtypes };
                uint id = element.ReferenceTypeId?.NamespaceIndex == 0 && element.ReferenceTypeId.Identifier is uint number ? number : 0;
                if (id == 33 && !element.IsInverse && element.IncludeSubtypes) item.ElementType = RelativePathFormatter.ElementType.AnyHierarchical;
                else if (id == 44 && !element.IsInverse && element.IncludeSubtypes) item.ElementType = RelativePathFormatter.ElementType.AnyComponent;
                else
                {
                    item.ElementType = element.IsInverse ? RelativePathFormatter.ElementType.InverseReference : RelativePathFormatter.ElementType.ForwardReference;
                    string name = id >= 31 && id < 31 + s_names.Length ? s_names[id - 31] : null;
                    item.ReferenceTypeName = name != null ? new QualifiedName(name) : new QualifiedName(element.ReferenceTypeId?.ToString());
                }
                formatter.Elements.Add(item);
            }
            return formatter.ToString();
        }
    }
}
