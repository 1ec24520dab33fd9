using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of <see cref="OpcStatus"/> objects.
    /// </summary>
    public class OpcStatusCollection : OpcCollection<OpcStatus, Opc.Ua.StatusCode, Opc.Ua.StatusCodeCollection>
    {
        /// <summary>
        /// Given to every item this collection creates itself, so their descriptions resolve with
        /// the same service kind.
        /// </summary>
        private ServiceKind? _serviceKind;

        /// <summary>
        /// Creates a new list with the specified status code.
        /// </summary>
        /// <param name="statusCode">The status code for each created item.</param>
        /// <param name="count">The number items of the collection.</param>
        /// <returns>
        /// The new <see cref="OpcStatusCollection"/> object contains the specified number of items with the specified status code.
        /// </returns>
        [CLSCompliant(false)]
        public static OpcStatusCollection Create(OpcStatusCode statusCode, int count)
        {
            // Each item is a separate OpcStatus, so updating one leaves the others alone. A count
            // of 0 gives an empty collection; a negative count makes Enumerable.Repeat throw
            // ArgumentOutOfRangeException.
            return new OpcStatusCollection(Enumerable.Repeat(statusCode, count));
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcStatusCollection"/> collection.
        /// </summary>
        public OpcStatusCollection()
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcStatusCollection"/> collection from
        /// another <see cref="IList{OpcStatus}"/> instance.
        /// </summary>
        /// <param name="list">The exiting collection to fill this new list.</param>
        public OpcStatusCollection(IList<OpcStatus> list)
            : base(list)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcStatusCollection"/> collection from
        /// a enumerable collection.
        /// </summary>
        /// <param name="items">The enumerable <see cref="OpcStatus"/> objects.</param>
        public OpcStatusCollection(IEnumerable<OpcStatus> items)
            : this()
        {
            // Items are added in enumeration order, and the sequence is enumerated once.
            ArgumentValidator.Arg(items, nameof(items), false);

            foreach (var item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcStatusCollection"/> collection with
        /// the specified items in the given group.
        /// </summary>
        /// <param name="items">The enumerable of <see cref="OpcStatus"/>.</param>
        public OpcStatusCollection(params OpcStatus[] items)
            : this((IEnumerable<OpcStatus>)items)
        { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcStatusCollection"/> collection from
        /// a enumerable collection.
        /// </summary>
        /// <param name="statusCodes">The enumerable <see cref="OpcStatusCode"/> values.</param>
        public OpcStatusCollection(IEnumerable<OpcStatusCode> statusCodes)
            : this()
        {
            ArgumentValidator.Arg(statusCodes, nameof(statusCodes), false);

            foreach (var item in statusCodes)
            {
                // Items built from bare codes here carry no service kind.
                Add(new OpcStatus(item));
            }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcStatusCollection"/> collection with
        /// the specified items in the given group.
        /// </summary>
        /// <param name="statusCodes">The enumerable of <see cref="OpcStatusCode"/>.</param>
        public OpcStatusCollection(params OpcStatusCode[] statusCodes)
            : this((IEnumerable<OpcStatusCode>)statusCodes)
        { }

        /// <summary>
        /// Wraps the stack's status codes; every item gets the service kind.
        /// </summary>
        internal OpcStatusCollection(Opc.Ua.StatusCodeCollection content, ServiceKind? serviceKind)
            : base(content, collection => ((OpcStatusCollection)collection)._serviceKind = serviceKind)
        { }

        /// <summary>
        /// Creates and adds a new <see cref="OpcStatus"/> to the end of the current collection.
        /// </summary>
        /// <param name="statusCode">The status code for this new item.</param>
        /// <returns>
        /// A new <see cref="OpcStatus"/> with the specified status code and added at the end of the collection.
        /// </returns>
        public OpcStatus Add(OpcStatusCode statusCode)
        {
            // Returns the created instance so the caller can update it later.
            var status = new OpcStatus(new Opc.Ua.StatusCode((uint)statusCode), _serviceKind);
            Add(status); 

            return status;
        }

        private protected override OpcStatus CreateItem(Opc.Ua.StatusCode content)
        {
            // Raw codes wrapped by the collection also get its service kind.
            var status = new OpcStatus(content, _serviceKind); 
            return status;  
        }
    }
}
