/*
 * Converts arrays element by element. ConvertArrayToCommonType and ConvertMultidimensionalArray
 * first fill an array of the broad type while tracking a candidate element type. They copy into a
 * new array of that type only when every value fits it and no null would have to go into a
 * value-type slot.
 */
using System;

internal static class ArrayConversionExtensions
{
    public static TOutput[] ConvertArray<TInput, TOutput>(this TInput[] array, Converter<TInput, TOutput> converter)
    {
        return Array.ConvertAll(array, converter);
    }

    public static Array ConvertArrayToCommonType<TInput, TOutput>(this TInput[] array, Converter<TInput, TOutput> converter)
    {
        ArgumentGuard.NotNull(array, ResourceStringCache.Lookup(414809328), false);

        // Holds the runtime type of the first non-null value. It falls back to TOutput once a
        // later value is neither that type nor assignable to it. For TOutput = object, the values
        // "a" and "b" give string[], while "a" and 1 give object[].
        var commonType = default(Type);
        var result = new TOutput[array.Length];

        for (int index = 0; index < array.Length; index++)
        {
            var value = converter(array[index]);

            if (value != null)
            {
                var valueType = value.GetType();

                if (commonType == null)
                {
                    commonType = valueType;
                }
                else if (commonType != valueType && !commonType.IsAssignableFrom(valueType))
                {
                    commonType = typeof(TOutput);
                }
            }

            result[index] = value;
        }

        // A value-type array cannot hold null, so a null among the results keeps the TOutput
        // array. An empty or all-null input also returns TOutput[].
        if (commonType != null && commonType != typeof(TOutput)
            && !(commonType.IsValueType && Array.IndexOf(result, null) >= 0))
        {
            var typedResult = Array.CreateInstance(commonType, result.Length);
            Array.Copy(result, typedResult, result.Length);
            return typedResult;
        }

        return result;
    }

    public static Array ConvertMultidimensionalArray(this Array array, Converter<object, object> converter)
    {
        ArgumentGuard.NotNull(array, ResourceStringCache.Lookup(414809328), false);

        int rank = array.Rank;
        var lengths = new long[rank];

        for (int dimension = 0; dimension < rank; dimension++)
        {
            lengths[dimension] = array.GetLongLength(dimension);
        }

        var indices = new long[rank];
        var elementType = default(Type);
        var hasNull = false;
        // Filled as an object array of the same lengths first, because the shared type is known
        // only after every value is seen. An empty input gets this object array back.
        var result = Array.CreateInstance(typeof(object), lengths);

        for (int index = 0; index < array.Length; index++)
        {
            var value = converter(array.GetValue(indices));

            if (value != null && elementType == null)
            {
                elementType = value.GetType();
            }
            else if (value != null && !elementType.IsInstanceOfType(value))
            {
                elementType = typeof(object);
            }
            else if (value == null)
            {
                hasNull = true;
            }

            result.SetValue(value, indices);
            // Steps the indices like an odometer: the last dimension increments, and a dimension
            // that reaches its length resets to zero and carries into the one before. For lengths
            // 2 by 3, (0,2) becomes (0,3), resets to (1,0), and stops because 1 lies inside its
            // range.
            indices[indices.Length - 1]++;

            for (int dimension = rank - 1; dimension >= 0; dimension--)
            {
                if (indices[dimension] > 0 && indices[dimension] < lengths[dimension])
                {
                    break;
                }

                indices[dimension] = 0;

                if (dimension > 0)
                {
                    indices[dimension - 1]++;
                }
            }
        }

        // The result is retyped to the type of the first non-null value. If a later value has a
        // different type, or a null stands beside a value type, the result stays an object array.
        if (elementType != null && !(hasNull && elementType.IsValueType))
        {
            var typedResult = Array.CreateInstance(elementType, lengths);
            Array.Copy(result, typedResult, result.Length);
            return typedResult;
        }

        return result;
    }
}
