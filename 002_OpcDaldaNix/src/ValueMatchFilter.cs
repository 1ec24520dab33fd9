/*
 * Grants or denies a license feature by testing key/value conditions against the lookup returned
 * by context.enw(). Feaeawa requires every condition to hold. CheckValue compares values
 * recursively: dictionaries by key, object arrays as unordered subsets, and scalars after
 * conversion to the expected value's type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

[System.Reflection.Preserve]
internal sealed class ValueMatchFilter : LicenseFeature
{
	private readonly KeyValuePair<string, object>[] _conditions;

	public ValueMatchFilter(params KeyValuePair<string, object>[] conditions)
		: this(null, conditions)
	{
	}

	public ValueMatchFilter(ExceptionHandler handler, params KeyValuePair<string, object>[] conditions)
		: base(handler)
	{
		_conditions = conditions;
	}

	/// <summary>
	/// An empty condition list grants access. Otherwise All stops at the first failing condition,
	/// and the result is Denied.
	/// </summary>
	public override LicenseState Feaeawa(ApplicationConfig context)
	{
		if (_conditions.Length == 0 || _conditions.All(value => CheckCondition(context, value)))
		{
			return LicenseState.Accessible;
		}

		return LicenseState.Denied;
	}

	/// <summary>
	/// A null expected value only requires the key to exist; a missing key fails in every case.
	/// </summary>
	private static bool CheckCondition(ApplicationConfig context, KeyValuePair<string, object> condition)
	{
		return context.enw().TryGetValue(condition.Key, out object value) &&
			(condition.Value is null || CheckValue(value, condition.Value));
	}

	private static bool CheckValue(object value, object expected)
	{
		// matched starts false, so an empty expected dictionary or array yields false, as does a
		// pair where either side is null.
		bool matched = false;

		if (value is IReadOnlyDictionary<string, object> valueDictionary &&
			expected is IReadOnlyDictionary<string, object> expectedDictionary)
		{
			foreach (var item in expectedDictionary)
			{
				if (valueDictionary.TryGetValue(item.Key, out object value2))
				{
					matched = CheckValue(value2, item.Value);
				}
				else
				{
					matched = false;
				}

				if (matched == false)
				{
					break;
				}
			}
		}
		else if (value is object[] valueArray &&
			expected is object[] expectedArray)
		{
			for (int i = 0; i < expectedArray.Length; i++)
			{
				bool matched2 = false;
				var value2 = expectedArray[i];

				for (int j = 0; j < valueArray.Length; j++)
				{
					matched2 = CheckValue(valueArray[j], value2);

					if (matched2)
					{
						break;
					}
				}

				matched = matched2;

				if (matched == false)
				{
					break;
				}
			}
		}
		else if (value != null && expected != null)
		{
			// Example: value "42" with expected int 42 converts to Int32 42 and matches.
			// ChangeType throws, uncaught here, for a string like "abc". An expected value whose
			// type code is Object never matches.
			TypeCode typeCode = Type.GetTypeCode(expected.GetType());

			if (typeCode != TypeCode.Object)
			{
				value = Convert.ChangeType(value, typeCode, CultureInfo.InvariantCulture);
				matched = Equals(value, expected);
			}
		}

		return matched;
	}
}
