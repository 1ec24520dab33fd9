/*
 * Maps arrays element by element; the typed variants return an array whose element type is the
 * narrowest type shared by the non-null results, not the declared output type. Each tracks a
 * candidate type from the first non-null result, widens it when a later result does not fit, and
 * copies into a typed array only when every result can be stored there.
 */
using System;

namespace Opc.DaldaNix
{
    internal static class ArrayExtensions
    {
        public static TOutput[] ConvertAll<TInput, TOutput>(this TInput[] array, Converter<TInput, TOutput> converter)
            => Array.ConvertAll(array, converter);

        public static Array ConvertAllTyped<TInput, TOutput>(this TInput[] array, Converter<TInput, TOutput> converter)
        {
            Guard.ArgumentNotNull(array, nameof(array));

            Type commonType = null;
            var results = new TOutput[array.Length];

            for (Int32 index = 0; index < array.Length; index++)
            {
                var item = converter(array[index]);

                if (item != null)
                {
                    var itemType = item.GetType();

                    // With TOutput as Object, results "a" and "b" give a String[], while "a" then
                    // 5 widen to Object; a base type seen first absorbs later derived types, but a
                    // derived type followed by its base widens.
                    if (commonType == null)
                        commonType = itemType;
                    else if (commonType != itemType && !commonType.IsAssignableFrom(itemType))
                        commonType = typeof(TOutput);
                }

                results[index] = item;
            }

            // All-null or empty input keeps the TOutput array, and so do value-typed results beside a null.
            if (commonType != null && commonType != typeof(TOutput)
                && !(commonType.IsValueType && Array.IndexOf(results, null) >= 0))
            {
                // Every non-null result is assignable to commonType here, since any mismatch would
                // have widened it to TOutput.
                var typedResults = Array.CreateInstance(commonType, results.Length);
                Array.Copy(results, typedResults, results.Length);

                return typedResults;
            }

            return results;
        }

        public static Array ConvertAllTyped(this Array array, Converter<Object, Object> converter)
        {
            Guard.ArgumentNotNull(array, nameof(array));

            var rank = array.Rank;
            var lengths = new Int64[rank];

            for (Int32 dimension = 0; dimension < rank; dimension++)
                lengths[dimension] = array.GetLongLength(dimension);

            var indices = new Int64[rank];
            Type elementType = null;
            var hasNull = false;
            // Results are staged in an Object array of the source's shape so any mix of types can
            // be held before the final type is known.
            var buffer = Array.CreateInstance(typeof(Object), lengths);

            for (Int32 position = 0; position < array.Length; position++)
            {
                var item = converter(array.GetValue(indices));

                // The element type comes from the first non-null result; a later result that it
                // cannot hold widens it to Object.
                if (item != null)
                {
                    var itemType = item.GetType();

                    if (elementType == null)
                        elementType = itemType;
                    else if (elementType != itemType && !elementType.IsAssignableFrom(itemType))
                        elementType = typeof(Object);
                }
                else
                    hasNull = true;

                buffer.SetValue(item, indices);

                // Advance the multi-dimensional index, carrying into the next dimension.
                indices[indices.Length - 1]++;

                // With lengths 2 and 3 the indices run [0,0], [0,1], [0,2], then [0,3] resets to
                // [1,0]; after [1,2] every dimension resets to [0,0], which is never read because
                // the loop stops after Length elements.
                for (Int32 dimension = rank - 1; dimension >= 0; dimension--)
                {
                    if (indices[dimension] > 0 && indices[dimension] < lengths[dimension])
                        break;

                    indices[dimension] = 0;

                    if (dimension > 0)
                        indices[dimension - 1]++;
                }
            }

            // An empty array or all-null results return the Object buffer; nulls beside a value
            // type also keep it, because a value-typed array cannot hold null.
            if (elementType != null && !(hasNull && elementType.IsValueType))
            {
                var typedResults = Array.CreateInstance(elementType, lengths);
                Array.Copy(buffer, typedResults, buffer.Length);

                return typedResults;
            }

            return buffer;
        }
    }
}
