/*
 * Turns node reads into typed results and node values into text. Read<T> fetches one attribute
 * through ReadNode, hands back its status, and returns the value only when it already has type T.
 * Write<T> passes a value to WriteNode and reports the result through status. ToStringStatic
 * renders simple values as bare text and sends everything else to ToStringAsJson, which builds
 * JSON recursively and quotes strings through s_jsonSerializer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Opc.Ua;
using Opc.DaldaNix;

namespace Opc.DaldaNix.Client.LabView
{
    public partial class OpcClient
    {
        #region Private, Protected, Internal Methods

        private T Read<T>(string nodeId, out OpcStatus status) => Read<T>(nodeId, OpcAttribute.Value, out status);

        /// <summary>
        /// Status is assigned before the type check, so on a mismatch the caller's status variable
        /// already holds the read's status when OpcException is thrown.
        /// </summary>
        private T Read<T>(string nodeId, OpcAttribute attribute, out OpcStatus status)
        {
            var value = this.ReadNode(nodeId, attribute);

            status = value.Status;

            // This is an exact runtime type test. A boxed int does not match T = long, and a null
            // value matches no T, so both cases end in BadTypeMismatch.
            if (value.Value is T typedValue)
                return typedValue;

            throw new OpcException(OpcStatusCode.BadTypeMismatch);
        }

        /// <summary>
        /// Gives the plain-text form used by ReadNodeAsString. Null stays a null reference, and
        /// bool gives "True" or "False" from bool.ToString, unlike the lowercase JSON form.
        /// </summary>
        private static string ToStringStatic(object value)
        {
            if (value == null)
                return null;

            if (value is bool)
                return value.ToString();

            // "R" with the invariant culture writes text that parses back to the same value and
            // always uses a dot as the decimal separator; for example, 0.1f gives "0.1".
            if (value is float single)
                return single.ToString("R", CultureInfo.InvariantCulture);

            if (value is double doublyPrecise)
                return doublyPrecise.ToString("R", CultureInfo.InvariantCulture);

            if (value is byte || value is sbyte || value is short || value is ushort || value is int ||
                value is uint || value is long || value is ulong)
                return Convert.ToString(value, CultureInfo.InvariantCulture);

            if (value is string stringV)
                return stringV;

            // The cast to DateTimeOffset applies the local offset for Local or Unspecified kinds
            // and +00:00 for Utc. "O" then writes the round-trip ISO 8601 form.
            if (value is DateTime dateTimeV)
                return ((DateTimeOffset)dateTimeV).ToString("O", CultureInfo.InvariantCulture);

            if (value is OpcNodeId nodeId)
                return nodeId.ToString();

            return ToStringAsJson(value);
        }

        /// <summary>
        /// Each branch returns one complete JSON value, and container branches call back in for
        /// their members, so nesting of any depth comes out as nested JSON.
        /// </summary>
        private static string ToStringAsJson(object value)
        {
            // Here null becomes the JSON literal null, whereas ToStringStatic returns a null
            // reference.
            if (value == null)
                return "null";

            if (value is bool boolV)
                return boolV ? "true" : "false";

            if (value is float single)
                return single.ToString("R", CultureInfo.InvariantCulture);

            if (value is double doublyPrecise)
                return doublyPrecise.ToString("R", CultureInfo.InvariantCulture);

            if (value is byte || value is sbyte || value is short || value is ushort || value is int ||
                value is uint || value is long || value is ulong)
                return Convert.ToString(value, CultureInfo.InvariantCulture);

            // Strings become quoted, escaped JSON string literals. This check must stay before the
            // IEnumerable branch, or a string would be written as an array of characters.
            if (value is string stringV)
                return s_jsonSerializer.Serialize(stringV);

            // Dates and node ids are first turned into text and then pass through the string
            // branch to be quoted.
            if (value is DateTime dateTimeV)
                return ToStringAsJson(((DateTimeOffset)dateTimeV).ToString("O", CultureInfo.InvariantCulture));

            if (value is OpcNodeId nodeId)
                return ToStringAsJson(nodeId.ToString());

            // To serialize as JSON objects we build JSON strings by hand

            if ((value is OpcText otv ? (LocalizedText)otv : value) is LocalizedText ltv)
                return $"{{\r\n    \"{nameof(LocalizedText.Locale)}\": {ToStringAsJson(ltv.Locale)},\r\n    \"{nameof(LocalizedText.Text)}\": {ToStringAsJson(ltv.Text)}\r\n}}";

            // Like the LocalizedText branch above (an OpcText is first cast to LocalizedText),
            // Range and TimeZoneDataType are written as indented objects with CRLF line breaks,
            // keyed by their member names.
            if (value is Range rv)
                return $"{{\r\n    \"{nameof(Range.Low)}\": {ToStringAsJson(rv.Low)},\r\n    \"{nameof(Range.High)}\": {ToStringAsJson(rv.High)}\r\n}}";

            if (value is TimeZoneDataType tzdtv)
                return $"{{\r\n    \"{nameof(TimeZoneDataType.Offset)}\": {ToStringAsJson(tzdtv.Offset)},\r\n    \"{nameof(TimeZoneDataType.DaylightSavingInOffset)}\": {ToStringAsJson(tzdtv.DaylightSavingInOffset)}\r\n}}";

            if (value is OpcDataObject odv)
            {
                var sb = new StringBuilder("{");
                var firstField = true;
                foreach (var field in odv.GetFields())
                {
                    // Only fields whose Exists is true are written. A comma goes before every
                    // field except the first, and if no field exists the result is "{}".
                    if (field.Exists)
                    {
                        if (!firstField) sb.Append(',');
                        sb.Append(ToStringAsJson(field.Name));
                        sb.Append(':');
                        sb.Append(ToStringAsJson(field.Value));
                        firstField = false;
                    }
                }

                return sb.Append('}').ToString();
            }

            // Arrays and other enumerables, byte[] included, become compact JSON arrays; for
            // example, new int[] {1, 2} gives "[1,2]". Anything that matches no branch falls
            // through to Convert.ToString and is quoted as a string.
            if (value is IEnumerable ev)
            {
                var sb = new StringBuilder("[");
                var firstItem = true;
                foreach (var item in ev)
                {
                    if (!firstItem) sb.Append(',');
                    sb.Append(ToStringAsJson(item));
                    firstItem = false;
                }

                return sb.Append(']').ToString();
            }

            // Handle everything else by calling ToString and quoting the result.
            return ToStringAsJson(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// T only fixes the static type of value, which is boxed to object for WriteNode. The
        /// write's outcome reaches the caller only through status.
        /// </summary>
        private void Write<T>(string nodeId, T value, out OpcStatus status) => status = WriteNode(nodeId, value);

        #endregion
    }
}
