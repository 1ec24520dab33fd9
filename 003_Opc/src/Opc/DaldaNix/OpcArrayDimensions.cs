namespace Opc.DaldaNix;

using Opc.Ua;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

/// <summary>
/// Provides the dimensions of an array.
/// </summary>
public class OpcArrayDimensions : IReadOnlyList<UInt32>, IOpcContainer<ReadOnlyList<UInt32>>
{
    #region Fields

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ReadOnlyList<UInt32> m_content;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcArrayDimensions "/> class with the specified lengths.
    /// </summary>
    /// <param name="lengths">
    /// One or more arguments specifying the exact lengths of the dimensions.
    /// </param>
    public OpcArrayDimensions(params UInt32[] lengths)
    {
        // A null params array becomes an empty list, so Rank is zero and ToString returns an empty
        // string.
        m_content = new ReadOnlyList<UInt32>(lengths ?? Array.Empty<UInt32>());
    }

    internal OpcArrayDimensions(ReadOnlyList<UInt32> content)
    {
        // The list is kept as given, not copied, so this instance reflects whatever the caller
        // later does to it.
        Guard.ThrowIfNullDeep(content, nameof(content), false);

        m_content = content;
    }
    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets the integer length of a specified dimension in the array.
    /// </summary>
    /// <param name="dimension">
    /// A zero-based dimension of the array whose length needs to be determined.
    /// </param>
    /// <returns>
    /// An <see cref="UInt32"/> value.
    /// </returns>
    public UInt32 this[Int32 dimension] => m_content[dimension];

    /// <summary>
    /// Gets the length of the array.
    /// </summary>
    /// <value>
    /// The product of all dimension lengths.
    /// </value>
    public Int64 Length
    {
        // Multiplies the lengths, so dimensions [2][3] give 6; with no dimensions the result is 0.
        get
        {
            // The accumulator is Int64 so multiplying UInt32 lengths is not limited to the range of
            // a UInt32 product.
            Int64 n = m_content.Count == 0 ? 0 : 1;

            for (Int32 i = 0; i < m_content.Count; i++)
            {
                n *= m_content[i];
            }

            return n;
        }
    }

    /// <summary>
    /// Gets the rank (number of dimensions) of the array.
    /// </summary>
    /// <value>
    /// The number of dimensions in this array.
    /// </value>
    public Int32 Rank => m_content.Count;

    ReadOnlyList<UInt32> IOpcContainer<ReadOnlyList<UInt32>>.Content => m_content;

    Object IOpcContainer.Content => m_content;

    /// <summary>
    /// The explicit Count mirrors Rank, so enumeration and indexing agree on the number of
    /// dimensions.
    /// </summary>
    Int32 IReadOnlyCollection<UInt32>.Count => Rank;

    #endregion Properties

    #region Methods

    /// <summary>
    /// Returns an enumerator over all dimension lengths.
    /// </summary>
    /// <returns>
    /// An enumerator that can be used to iterate through all dimension lengths.
    /// </returns>
    public IEnumerator<UInt32> GetEnumerator() => m_content.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Returns the integer length of a specified dimension in the array.
    /// </summary>
    /// <param name="dimension">
    /// A zero-based dimension of the array whose length needs to be determined.
    /// </param>
    /// <returns>
    /// A <see cref="System.Int64"/> value.
    /// </returns>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <paramref name="dimension"/> is outside the range of valid indexes for this array.
    /// </exception>
    public Int64 GetLength(Int32 dimension)
    {
        // The upper bound is Rank - 1, so Rank itself is rejected here; with Rank zero every index
        // is rejected.
        Guard.ThrowIfOutOfRange(dimension, nameof(dimension), 0, Rank - 1);

        return m_content[dimension];
    }

    /// <summary>
    /// Gets the lower bound of a specified dimension in the array.
    /// </summary>
    /// <param name="dimension">
    /// A zero-based dimension of the array whose lower bound needs to be determined.
    /// </param>
    /// <returns>
    /// A <see cref="System.Int64"/> value.
    /// </returns>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <paramref name="dimension"/> is outside the range of valid indexes for this array.
    /// </exception>
    /// <remarks>
    /// In OPC UA, the lower bound of any array dimension is always zero.
    /// </remarks>
    public Int64 GetLowerBound(Int32 dimension)
    {
        // The upper limit here is Rank, not Rank - 1, so dimension == Rank passes the guard and
        // still returns 0.
        Guard.ThrowIfOutOfRange(dimension, nameof(dimension), 0, Rank);
        // The result never depends on the stored lengths.
        return 0;
    }

    /// <summary>
    /// Gets the upper bound of a specified dimension in the array.
    /// </summary>
    /// <param name="dimension">
    /// A zero-based dimension of the array whose upper bound needs to be determined.
    /// </param>
    /// <returns>
    /// A <see cref="System.Int64"/> value.
    /// </returns>
    /// <exception cref="IndexOutOfRangeException">
    /// The <paramref name="dimension"/> parameter is outside the range of valid indexes for this array.
    /// </exception>
    public Int64 GetUpperBound(Int32 dimension)
    {
        // The upper limit here is Rank, so dimension == Rank passes the guard and reaches the
        // indexer below, which then throws for that index.
        Guard.ThrowIfOutOfRange(dimension, nameof(dimension), 0, Rank);
        // The UInt32 length is widened to Int64 before one is subtracted, so a length of 0 yields
        // -1 instead of wrapping around.
        return (Int64)m_content[dimension] - 1;
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="OpcArrayDimensions"/>.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String"/> that represents the current <see cref="OpcArrayDimensions"/>.
    /// </returns>
    public override String ToString()
    {
        StringBuilder builder = new StringBuilder();

        for (Int32 i = 0; i < m_content.Count; i++)
        {
            UInt32 length = m_content[i];
            // A zero length is written as "[]", so lengths 0 and 4 print as "[][4]".
            if (length == 0)
            {
                builder.Append("[]");
            }
            else
            {
                builder.AppendFormat("[{0}]", length);
            }
        }

        return builder.ToString();
    }

    #endregion Methods
}
