// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification
// (part 4, content filters): the where clause of an event filter evaluated against a reported event.
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Opc.Ua
{
    public partial class ContentFilter
    {
        /// <summary>Whether the target passes the filter: an empty filter passes everything, else the first element decides.</summary>
        public bool Evaluate(FilterContext context, IFilterTarget target)
        {
            if (Elements.Count == 0)
            {
                return true;
            }

            return Evaluate(context, target, 0, 0) as bool? == true;
        }

        private object Evaluate(FilterContext context, IFilterTarget target, int index, int depth)
        {
            // an element operand pointing back up the filter would never end.
            if (index < 0 || index >= Elements.Count || depth > Elements.Count)
            {
                return null;
            }

            var element = Elements[index];
            var operands = element.GetOperands();
            Func<int, object> value = i => i < operands.Length ? Value(context, target, operands[i], depth) : null;

            switch (element.FilterOperator)
            {
                case FilterOperator.Equals: return AreEqual(value(0), value(1));
                case FilterOperator.IsNull: return value(0) == null;
                case FilterOperator.GreaterThan: return Compare(value(0), value(1)) > 0;
                case FilterOperator.LessThan: { var c = Compare(value(0), value(1)); return c != null && c < 0; }
                case FilterOperator.GreaterThanOrEqual: return Compare(value(0), value(1)) >= 0;
                case FilterOperator.LessThanOrEqual: { var c = Compare(value(0), value(1)); return c != null && c <= 0; }
                case FilterOperator.Like: return IsLike(value(0), value(1));
                case FilterOperator.Not: { var b = value(0) as bool?; return b == null ? null : !b.Value; }
                case FilterOperator.Between:
                {
                    var v = value(0);
                    return Compare(v, value(1)) >= 0 && Compare(v, value(2)) <= 0;
                }
                case FilterOperator.InList:
                {
                    var v = value(0);
                    return Enumerable.Range(1, Math.Max(0, operands.Length - 1)).Any(i => AreEqual(v, value(i)));
                }
                case FilterOperator.And: return value(0) as bool? == true && value(1) as bool? == true;
                case FilterOperator.Or: return value(0) as bool? == true || value(1) as bool? == true;
                case FilterOperator.Cast: return Cast(value(0), value(1) as NodeId);
                case FilterOperator.OfType: return value(0) is NodeId typeId && target.IsTypeOf(context, typeId);
                case FilterOperator.BitwiseAnd: { var a = ToInteger(value(0)); var b = ToInteger(value(1)); return a != null && b != null ? a.Value & b.Value : null; }
                case FilterOperator.BitwiseOr: { var a = ToInteger(value(0)); var b = ToInteger(value(1)); return a != null && b != null ? a.Value | b.Value : null; }
                default: return null; // InView and RelatedTo need the address space, which a reported event does not carry.
            }
        }

        private object Value(FilterContext context, IFilterTarget target, FilterOperand operand, int depth)
        {
            switch (operand)
            {
                case LiteralOperand literal:
                    return literal.Value.Value;
                case ElementOperand element:
                    return Evaluate(context, target, (int)element.Index, depth + 1);
                case SimpleAttributeOperand simple:
                    return target.GetAttributeValue(context, simple.TypeDefinitionId, simple.BrowsePath, simple.AttributeId, NumericRange.Parse(simple.IndexRange));
                case AttributeOperand attribute:
                    var path = attribute.BrowsePath?.Elements.Select(e => e.TargetName).ToList();
                    return target.GetAttributeValue(context, attribute.NodeId, path, attribute.AttributeId, NumericRange.Parse(attribute.IndexRange));
                default:
                    return null;
            }
        }

        private static bool IsNumber(object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal;
        }

        private static bool AreEqual(object a, object b)
        {
            if (a == null || b == null)
            {
                return false;
            }

            if (IsNumber(a) && IsNumber(b))
            {
                return Convert.ToDouble(a) == Convert.ToDouble(b);
            }

            if (a is LocalizedText text && b is string)
            {
                a = text.Text;
            }
            else if (b is LocalizedText other && a is string)
            {
                b = other.Text;
            }

            return Utils.IsEqual(a, b);
        }

        /// <summary>The order of the two values, or null where they can't be ordered.</summary>
        private static int? Compare(object a, object b)
        {
            if (a == null || b == null)
            {
                return null;
            }

            if (IsNumber(a) && IsNumber(b))
            {
                return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
            }

            if (a.GetType() == b.GetType() && a is IComparable comparable)
            {
                return comparable.CompareTo(b);
            }

            return null;
        }

        /// <summary>Matches the pattern of the Like operator: % any text, _ one character, [..] one of, [^..] none of.</summary>
        private static bool IsLike(object value, object pattern)
        {
            var text = value is LocalizedText localized ? localized.Text : value as string;
            var like = pattern is LocalizedText localizedPattern ? localizedPattern.Text : pattern as string;

            if (text == null || like == null)
            {
                return false;
            }

            var expression = new StringBuilder("^");

            for (int i = 0; i < like.Length; i++)
            {
                var c = like[i];

                if (c == '%') expression.Append(".*");
                else if (c == '_') expression.Append('.');
                else if (c == '\\' && i + 1 < like.Length) expression.Append(Regex.Escape(like[++i].ToString()));
                else if (c == '[')
                {
                    var end = like.IndexOf(']', i + 1);
                    if (end < 0) { expression.Append(Regex.Escape("[")); continue; }
                    var set = like.Substring(i + 1, end - i - 1);
                    expression.Append('[').Append(set.StartsWith("^") ? "^" + Regex.Escape(set.Substring(1)) : Regex.Escape(set)).Append(']');
                    i = end;
                }
                else expression.Append(Regex.Escape(c.ToString()));
            }

            return Regex.IsMatch(text, expression.Append('$').ToString(), RegexOptions.Singleline);
        }

        private static long? ToInteger(object value)
        {
            return IsNumber(value) && !(value is float) && !(value is double) && !(value is decimal) ? Convert.ToInt64(value) : null;
        }

        /// <summary>Converts the value to the built-in data type given by its id (Boolean to Double and String).</summary>
        private static object Cast(object value, NodeId dataTypeId)
        {
            if (value == null || dataTypeId == null || dataTypeId.IdType != IdType.Numeric || dataTypeId.NamespaceIndex != 0)
            {
                return null;
            }

            try
            {
                // Only target types Boolean through String are converted here; any other built-in
                // type, such as DateTime or Guid, yields null in this stub, whereas the stack's
                // filter evaluator can cast to other built-in types as well.
                switch (Convert.ToUInt32(dataTypeId.Identifier))
                {
                    case 1: return Convert.ToBoolean(value);
                    case 2: return Convert.ToSByte(value);
                    case 3: return Convert.ToByte(value);
                    case 4: return Convert.ToInt16(value);
                    case 5: return Convert.ToUInt16(value);
                    case 6: return Convert.ToInt32(value);
                    case 7: return Convert.ToUInt32(value);
                    case 8: return Convert.ToInt64(value);
                    case 9: return Convert.ToUInt64(value);
                    case 10: return Convert.ToSingle(value);
                    case 11: return Convert.ToDouble(value);
                    case 12: return value is LocalizedText text ? text.Text : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                    default: return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
