using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of OPC statuses.
    /// </summary>
    public class OpcStatusCollection : OpcCollection<OpcStatus, Opc.Ua.StatusCode, Opc.Ua.StatusCodeCollection>
    {
        /// <summary>
        /// Never assigned in this class, so items created here carry whatever this holds, null by
        /// default.
        /// </summary>
        private ServiceId? _symbology;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStatusCollection" /> class.
        /// </summary>
        public OpcStatusCollection() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStatusCollection" /> class
        /// that is a read-only wrapper around the specified list.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="list" /> is <see langword="null" />.
        /// </exception>
        public OpcStatusCollection(IList<OpcStatus> list)
            : base(list) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStatusCollection" /> class containing
        /// the elements of the specified collection.
        /// </summary>
        /// <param name="items">The collection whose elements are copied to the new collection.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="items" /> is <see langword="null" />.
        /// </exception>
        public OpcStatusCollection(IEnumerable<OpcStatus> items)
            : this()
        {
            // Items are added one by one, so a null element goes to Add as it is.
            Guard.ThrowIfNullDeep(items, nameof(items), false);

            foreach (var item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStatusCollection" /> class
        /// containing the elements of the specified collection.
        /// </summary>
        /// <param name="items">The collection whose elements are copied to the new collection.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="items" /> is <see langword="null" />.
        /// </exception>
        public OpcStatusCollection(params OpcStatus[] items)
            : this((IEnumerable<OpcStatus>)items) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStatusCollection" /> class
        /// containing the elements of the specified collection.
        /// </summary>
        /// <param name="statusCodes">The collection whose elements are copied to the new collection.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="statusCodes" /> is <see langword="null" />.
        /// </exception>
        public OpcStatusCollection(IEnumerable<OpcStatusCode> statusCodes)
            : this()
        {
            Guard.ThrowIfNullDeep(statusCodes, nameof(statusCodes), false);

            foreach (var item in statusCodes)
            {
                Add(new OpcStatus(item));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcStatusCollection" /> class
        /// containing the elements of the specified collection.
        /// </summary>
        /// <param name="statusCodes">The collection whose elements are copied to the new collection.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="statusCodes" /> is <see langword="null" />.
        /// </exception>
        public OpcStatusCollection(params OpcStatusCode[] statusCodes)
            : this((IEnumerable<OpcStatusCode>)statusCodes) { }

        /// <summary>
        /// Creates a new <see cref="OpcStatusCollection" /> instance containing
        /// a specified number of statuses.
        /// </summary>
        /// <note type="implementnotes">
        /// This method uses LINQ's <see cref="Enumerable.Repeat{TResult}" /> method
        /// to create a new collection.
        /// </note>
        /// <param name="statusCode">The OPC status code.</param>
        /// <param name="count">The count of elements in the collection.</param>
        [CLSCompliant(false)]
        public static OpcStatusCollection Create(OpcStatusCode statusCode, int count)
        {
            // A negative count makes Enumerable.Repeat throw; zero gives an empty collection.
            return new OpcStatusCollection(Enumerable.Repeat(statusCode, count));
        }

        /// <summary>
        /// Adds a specified status code value into the collection as new status.
        /// </summary>
        /// <param name="statusCode">The OPC status code.</param>
        public OpcStatus Add(OpcStatusCode statusCode)
        {
            // Each call creates its own OpcStatus so later changes to one item do not affect
            // others.
            var status = new OpcStatus(new Opc.Ua.StatusCode((uint)statusCode), _symbology);
            Add(status);
            return status;
        }

        /// <summary>
        /// Called by the base collection to wrap stack codes, passing on the same symbology as Add.
        /// </summary>
        private protected override OpcStatus CreateItem(Opc.Ua.StatusCode content)
        {
            return new OpcStatus(content, _symbology);
        }
    }
}
