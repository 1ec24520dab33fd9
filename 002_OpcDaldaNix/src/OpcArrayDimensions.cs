using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the size and length of each dimension in an array.
    /// </summary>
    public class OpcArrayDimensions 
        : IReadOnlyList<uint>, IOpcContainer<Ua.ReadOnlyList<uint>>
    {
        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Ua.ReadOnlyList<uint> _content;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcArrayDimensions"/> class.
        /// </summary>
        public OpcArrayDimensions(params uint[] lengths)
        {
            // A null lengths array gives rank 0 instead of an error.
            _content = new Ua.ReadOnlyList<uint>(lengths ?? Array.Empty<uint>());
        }

        internal OpcArrayDimensions(Ua.ReadOnlyList<uint> dimension)
        {
            ArgumentValidator.AssertNotNull(dimension, nameof(dimension), false);

            _content = dimension;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the element at the specified index.
        /// </summary>
        /// <param name="dimension">
        /// The zero-based index of the element to get.
        /// </param>
        /// <returns>
        /// The element at the specified index.
        /// </returns>
        public uint this[int dimension] => _content[dimension];

        /// <summary>
        /// Gets the length of an array that conforms to the <see cref="OpcArrayDimensions"/>.
        /// </summary>
        /// <value>
        /// A <see cref="Int64"/> with the array length. 
        /// </value>
        /// <remarks>
        /// The length is the result of multiplying the length of each dimension 
        /// declared in the <see cref="OpcArrayDimensions"/>.
        /// </remarks>
        public long Length
        {
            // This multiplies the lengths, so for dimensions 2 and 3 it returns 6 elements. A
            // rank of 0 gives 0.
            get
            {
                long length = _content.Count == 0 ? 0 : 1;

                for (int i = 0; i < _content.Count; i++)
                {
                    length *= _content[i];
                }

                return length;
            }
        }

        /// <summary>
        /// Gets the rank, which is the number of dimensions of the array.
        /// </summary>
        /// <value>
        /// A <see cref="Int32"/> that contains the number of dimensions of the array.
        /// </value>
        /// <remarks>
        /// Each array has an associated rank that is determined when the array 
        /// is constructed. The rank determines the number of indices associated 
        /// with each array element.
        /// </remarks>
        public int Rank => _content.Count;

        Ua.ReadOnlyList<uint> IOpcContainer<Ua.ReadOnlyList<uint>>.Content => _content;

        int IReadOnlyCollection<uint>.Count => Rank;

        object IOpcContainer.Content => _content;

        #endregion

        #region IEnumerable<uint> Members

        /// <summary>
        /// Returns an enumerator that iterates through the <see cref="OpcArrayDimensions"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="IEnumerator{T}"/> for the <see cref="OpcArrayDimensions"/>.
        /// </returns>
        public IEnumerator<uint> GetEnumerator()
        {
            return _content.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets a <see cref="Int64"/> that represents the number of elements 
        /// in the specified dimension of the <see cref="OpcArrayDimensions"/>.
        /// </summary>
        /// <param name="dimension">
        /// A zero-based dimension of the <see cref="OpcArrayDimensions"/> whose length 
        /// needs to be determined.
        /// </param>
        /// <returns>
        /// A <see cref="Int64"/> representing the number of elements in the specified 
        /// dimension of the <see cref="OpcArrayDimensions"/>.
        /// </returns>
        public long GetLength(int dimension)
        {
            // Valid dimensions run from 0 to Rank - 1; with rank 0 no dimension is accepted.
            ArgumentValidator.InRange(dimension, nameof(dimension), 0, this.Rank - 1);

            return _content[dimension];
        }

        /// <summary>
        /// Gets the lower bound of the specified dimension in the 
        /// <see cref="OpcArrayDimensions"/>.
        /// </summary>
        /// <param name="dimension">
        /// A zero-based dimension of the <see cref="OpcArrayDimensions"/> whose lower 
        /// bound needs to be determined.
        /// </param>
        /// <returns>
        /// A <see cref="Int64"/> representing the lower bound of the specified 
        /// dimension in the <see cref="OpcArrayDimensions"/>.
        /// </returns>
        public long GetLowerBound(int dimension)
        {
            // The upper limit here is Rank, not Rank - 1, so dimension == Rank passes the check.
            // The lower bound is always 0.
            ArgumentValidator.InRange(dimension, nameof(dimension), 0, this.Rank);

            return 0;
        }

        /// <summary>
        /// Gets the upper bound of the specified dimension in the 
        /// <see cref="OpcArrayDimensions"/>.
        /// </summary>
        /// <param name="dimension">
        /// A zero-based dimension of the <see cref="OpcArrayDimensions"/> whose upper 
        /// bound needs to be determined.
        /// </param>
        /// <returns>
        /// A <see cref="Int64"/> representing the upper bound of the specified 
        /// dimension in the <see cref="OpcArrayDimensions"/>.
        /// </returns>
        public long GetUpperBound(int dimension)
        {
            // The length is widened to long first, so a dimension of length 0 gives -1.
            // dimension == Rank passes the range check and then fails at the indexer.
            ArgumentValidator.InRange(dimension, nameof(dimension), 0, this.Rank);

            return (long)_content[dimension] - 1;
        }

        /// <summary>
        /// Returns a string that represents the current <see cref="OpcArrayDimensions"/> 
        /// object.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that represents the current 
        /// <see cref="OpcArrayDimensions"/> object.
        /// </returns>
        public override string ToString()
        {
            // The entries are appended with no separator between them; whatever separation there
            // is comes from the resource format strings.
            var builder = new StringBuilder();

            for (int i = 0; i < _content.Count; i++)
            {
                uint count = _content[i];

                if (count == 0)
                {
                    builder.Append(Resources.Text_ListEmpty);
                }
                else
                {
                    builder.AppendFormat(Resources.Text_ListCountFormatExact, count);
                }
            }

            return builder.ToString();
        }
        #endregion
    }
}
