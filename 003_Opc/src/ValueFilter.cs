/*
 * Accepts or rejects a LicenseInfo by checking its encoder configuration against a fixed list of
 * key/value pairs. Every pair must match, and an empty list accepts everything. The private Equals
 * recurses through dictionaries and object arrays down to scalar values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

[Preserve]
internal sealed class ValueFilter : LicenseErrorFactory
{
    private readonly KeyValuePair<String, Object>[] _matchingPairs;

    public ValueFilter(params KeyValuePair<String, Object>[] matchingPairs)
        : this(null, matchingPairs)
    {
    }

    public ValueFilter(ExceptionCallback inner, params KeyValuePair<String, Object>[] matchingPairs)
        : base(inner)
    {
        _matchingPairs = matchingPairs;
    }

    public override FilterResult GetStatus(LicenseInfo info)
    {
        return _matchingPairs.Length == 0 || _matchingPairs.All(x => ValueFilter.IsMatchingConfiguration(info, x))
            ? FilterResult.Accepted
            : FilterResult.Rejected;
    }

    private static Boolean IsMatchingConfiguration(LicenseInfo info, KeyValuePair<String, Object> matchingPair)
    {
        // A null expected value only requires the key to be present.
        return info.GetEncoderConfiguration().TryGetValue(matchingPair.Key, out var configuredValue) &&
            (matchingPair.Value == null ||
            ValueFilter.Equals(configuredValue, matchingPair.Value));
    }

    private static Boolean Equals(Object left, Object right)
    {
        var matches = false;

        // Each key on the right must exist on the left with an equal value, and extra left keys
        // are ignored. An empty right dictionary yields false.
        if (left is IReadOnlyDictionary<String, Object> leftReadOnly &&
            right is IReadOnlyDictionary<String, Object> rightReadOnly)
        {
            foreach (var pair in rightReadOnly)
            {
                matches = leftReadOnly.TryGetValue(pair.Key, out var leftValue)
                    ? ValueFilter.Equals(leftValue, pair.Value)
                    : false;

                if (!matches)
                {
                    break;
                }
            }
        }
        else if (left is Object[] leftArray &&
            right is Object[] rightArray)
        {
            // Each right element must equal some left element, regardless of order or count. An
            // empty right array yields false.
            for (var rightIndex = 0; rightIndex < rightArray.Length; rightIndex++)
            {
                var matched = false;
                var value = rightArray[rightIndex];

                for (var leftIndex = 0; leftIndex < leftArray.Length; leftIndex++)
                {
                    matched = ValueFilter.Equals(leftArray[leftIndex], value);

                    if (matched)
                    {
                        break;
                    }
                }

                matches = matched;

                if (!matches)
                {
                    break;
                }
            }
        }
        else if (left != null && right != null)
        {
            // The left value is converted to the right value's type under the invariant culture.
            // For example, "1" against Int32 1 converts to 1 and matches. A right value of
            // TypeCode.Object, or a null on either side, gives false, and a failed conversion
            // throws.
            var typeCode = Type.GetTypeCode(right.GetType());

            if (typeCode != TypeCode.Object)
            {
                left = Convert.ChangeType(left, typeCode, CultureInfo.InvariantCulture);
                matches = Object.Equals(left, right);
            }
        }

        return matches;
    }
}
