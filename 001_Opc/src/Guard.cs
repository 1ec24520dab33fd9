/*
 * Argument checks that throw the standard argument exceptions. ValidateNotNull can also walk a
 * sequence and report a null element by its indexed name. The other checks build on it or on
 * CompareTo: ValidateRange accepts both bounds, ValidateExclusiveRange rejects both, and
 * ValidateRange2 forwards to the inclusive generic check.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using Lorvirix;

internal static class Guard {
    public static void ValidateEnum(Enum value, String argumentName) {
        Guard.ValidateNotNull(value, argumentName, false);

        // Enum.IsDefined accepts only declared member values, so a combined flags value that is
        // not itself a declared member is rejected.
        if (!Enum.IsDefined(value.GetType(), value)) {
            throw new InvalidEnumArgumentException(argumentName, (int)(Object)value, value.GetType());
        }
    }

    [DebuggerStepThrough]
    public static void ValidateNotNull(Object value, String argumentName, Boolean checkSequenceElements) {
        if (value == null) {
            throw new ArgumentNullException(argumentName);
        }

        // Elements are reported as name[index]; for example, a null third element of items fails
        // as items[2]. A value that is not enumerable skips this step.
        if (checkSequenceElements) {
            if (value is System.Collections.IEnumerable collection) {
                Int32 expectedIndex = 0;

                foreach (Object element in collection) {
                    String elementName = String.Format(CultureInfo.InvariantCulture, "{0}[{1}]", argumentName, expectedIndex++);
                    ValidateNotNull(element, elementName, false);
                }
            }
        }
    }

    [DebuggerStepThrough]
    public static void ValidateNotEmpty(String value, String argumentName) {
        Guard.ValidateNotNull(value, argumentName, false);

        // Only zero length fails; whitespace-only strings pass.
        if (value.Length == 0) {
            throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, GuardResources.StringIsEmpty, argumentName), argumentName);
        }
    }

    public static void ValidateRange(IComparable value, String argumentName, Object minimum, Object maximum) {
        if (value.CompareTo(minimum) < 0 || value.CompareTo(maximum) > 0) {
            throw new ArgumentOutOfRangeException(argumentName);
        }
    }

    public static void ValidateRange<TEntity>(IComparable<TEntity> value, String argumentName, TEntity minimum, TEntity maximum) {
        if (value.CompareTo(minimum) < 0 || value.CompareTo(maximum) > 0) {
            throw new ArgumentOutOfRangeException(argumentName);
        }
    }

    public static void ValidateExclusiveRange<TEntity>(IComparable<TEntity> value, String argumentName, TEntity minimum, TEntity maximum) {
        // Example with bounds 0 and 10: both 0 and 10 throw, while 1 through 9 pass.
        if (value.CompareTo(minimum) <= 0 || value.CompareTo(maximum) >= 0) {
            throw new ArgumentOutOfRangeException(argumentName);
        }
    }

    public static void ValidateRange2<TEntity>(IComparable<TEntity> value, String argumentName, TEntity minimum, TEntity maximum) {
        ValidateRange(value, argumentName, minimum, maximum);
    }
}
