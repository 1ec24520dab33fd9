/*
 * Converts arrays element by element and, where the results allow it, returns them in an array
 * typed to their most specific common runtime type instead of the declared output type.
 * ConvertToCommonArray handles one-dimensional arrays and ConvertMultidimensional handles arrays
 * of any rank. Both fill an untyped result first and copy it into a narrower array only when every
 * element fits.
 */
using System;
using System.Collections.Concurrent;

internal static class ArrayExtensions
{
    /// <summary>
    /// Plain one-to-one conversion through Array.ConvertAll; the result is always TOutput[],
    /// whatever the runtime types of the converted values.
    /// </summary>
    public static TOutput[] ConvertElements<TInput, TOutput>(
        this TInput[] array, Converter<TInput, TOutput> converter)
    {
        return Array.ConvertAll(array, converter);
    }

    public static Array ConvertToCommonArray<TInput, TOutput>(
        this TInput[] array, Converter<TInput, TOutput> converter)
    {
        Guard.ThrowIfNullDeep(array, nameof(array), false);

        Type resultType = null;
        TOutput[] resultArray = new TOutput[array.Length];

        for (int i = 0; i < array.Length; i++)
        {
            Type elementType;

            TOutput result = converter(array[i]);

            if (result != null)
            {
                elementType = result.GetType();

                // The first non-null result fixes the candidate type. A later result that neither
                // matches it nor derives from it drops the candidate to TOutput: with TOutput
                // object, results "a" then 1 end as object.
                if (resultType == null)
                {
                    resultType = elementType;
                }
                else if (resultType != elementType && !resultType.IsAssignableFrom(elementType))
                {
                    resultType = typeof(TOutput);
                }
            }

            resultArray[i] = result;
        }
        
        // Narrowing needs a candidate other than TOutput and, for value types, no null slot, since
        // Array.Copy can't unbox null. With TOutput object, results "a" and "b" come back as
        // string[]; empty or all-null input returns TOutput[].
        if (resultType != null && resultType != typeof(TOutput)
            && (!resultType.IsValueType || Array.TrueForAll(resultArray, r => r != null)))
        {
            Array typedArray = Array.CreateInstance(resultType, resultArray.Length);

            Array.Copy(resultArray, typedArray, resultArray.Length);

            return typedArray;
        }

        return resultArray;
    }

    public static Array ConvertMultidimensional(
        this Array array, Converter<object, object> converter)
    {
        Guard.ThrowIfNullDeep(array, nameof(array), false);

        int sourceDimensions = array.Rank;
        long[] sourceDimensionSizes = new long[sourceDimensions];

        for (int i = 0; i < sourceDimensions; i++)
            sourceDimensionSizes[i] = array.GetLongLength(i);

        long[] sourceIndices = new long[sourceDimensions];

        Type resultType = null;
        bool hasNull = false;
        Array resultArray = Array.CreateInstance(typeof(object), sourceDimensionSizes);

        for (int position = 0; position < array.Length; position++)
        {
            // converter the source element
            object result = converter(array.GetValue(sourceIndices));

            // The result element type is taken from the first non-null result; a later result not
            // assignable to it falls back to object.
            if (result != null && resultType == null)
                resultType = result.GetType();
            else if (result != null && !resultType.IsAssignableFrom(result.GetType()))
                resultType = typeof(object);
            else if (result == null)
                hasNull = true;

            resultArray.SetValue(result, sourceIndices);

            // Advances the indices like an odometer, last dimension fastest. In a 2×3 array the
            // order is (0,0),(0,1),(0,2),(1,0). A digit reaching its size resets to 0 and carries
            // into the one before it.
            sourceIndices[sourceIndices.Length - 1]++;

            for (int i = sourceIndices.Length - 1; i >= 0; i--)
            {
                if (sourceIndices[i] > 0L && sourceIndices[i] < sourceDimensionSizes[i])
                    break;

                sourceIndices[i] = 0L;

                if (i > 0)
                    sourceIndices[i - 1]++;
            }
        }

        // A null result blocks narrowing to a value type, because the copy would have to unbox
        // null; otherwise Array.Copy moves elements in the same row-major order into the typed
        // array of equal shape.
        if (resultType != null && !(hasNull && resultType.IsValueType))
        {
            Array finalArray = Array.CreateInstance(resultType, sourceDimensionSizes);

            Array.Copy(resultArray, finalArray, resultArray.Length);

            return finalArray;
        }
        
        return resultArray;
    }
}
