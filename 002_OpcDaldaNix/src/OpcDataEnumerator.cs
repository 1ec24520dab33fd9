using System;
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Implements an enumerator over the elements of a list.
    /// </summary>
    public class OpcDataEnumerator<T> : IEnumerator<T>
    {
        private readonly IList<T> list;
        private int index;

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataEnumerator{T}"/> class.
        /// </summary>
        /// <param name="list">
        /// The list to be enumerated.
        /// </param>
        public OpcDataEnumerator(IList<T> list)
        {
            ArgumentGuard.VerifyNotNull(list, nameof(list), false);

            this.list = list;
            // -1 marks the position before the first element, so Current throws until MoveNext has
            // been called.
            this.index = -1;
        }

        /// <summary>
        /// The current element in the collection.
        /// </summary>
        public T Current
        {
            get
            {
                if (this.index == -1)
                {
                    throw new InvalidOperationException(FxResources.EnumerationRequiresMoveNextCall);
                }

                // Reads the list live, so a list that shrinks after MoveNext can make this index
                // go out of range.
                return this.list[this.index];
            }
        }

        object IEnumerator.Current => this.Current;

        /// <summary>
        /// Frees all resources used by the enumerator.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Advances the enumerator to the next element in the collection.
        /// </summary>
        /// <returns>
        /// Returns <c>true</c> if the enumerator was successfully advanced to the next element;
        /// <c>false</c> if the enumerator has passed the end of the collection.
        /// </returns>
        public bool MoveNext()
        {
            // Advances only while a next element exists. At the end the index stays on the last
            // element and is not moved past it.
            if (this.index + 1 < this.list.Count)
            {
                this.index++;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the enumerator to its initial position, which is before the first element in the collection.
        /// </summary>
        public void Reset()
        {
            // Returns to the position before the first element, so MoveNext must be called again
            // before Current can be read.
            this.index = -1;
        }

        /// <summary>
        /// Destroys the resource used by the enumerator.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> if the enumerator is currently being disposed; otherwise <c>false</c>.
        /// </param>
        protected virtual void Dispose(bool disposing)
        { }
    }
}
