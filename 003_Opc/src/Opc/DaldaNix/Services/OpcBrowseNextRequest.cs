using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the request that gets the next set of references for one or
    /// more nodes on a server address space.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcBrowseNextRequest : OpcServiceRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNextRequest" /> class.
        /// </summary>
        /// <param name="continuationPoints">The collection of indicators which mark the nodes to continue browsing.</param>
        public OpcBrowseNextRequest(IEnumerable<byte[]> continuationPoints)
            : this(new OpcServiceRequestHeader(), continuationPoints)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNextRequest" /> class.
        /// </summary>
        /// <param name="continuationPoints">The collection of indicators which mark the nodes to continue browsing.</param>
        public OpcBrowseNextRequest(params byte[][] continuationPoints)
            : this((IEnumerable<byte[]>)continuationPoints)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNextRequest" /> class.
        /// </summary>
        /// <param name="header">The header of the request.</param>
        /// <param name="continuationPoints">The collection of indicators which mark the nodes to continue browsing.</param>
        public OpcBrowseNextRequest(IOpcServiceRequestHeader header, IEnumerable<byte[]> continuationPoints)
            : base(header)
        {
            // Rejects a null sequence before it reaches the collection constructor. The false
            // argument is passed through to the guard unchanged.
            Guard.ThrowIfNullDeep(continuationPoints, nameof(continuationPoints), false);

            // The points are copied into a stack collection and stored on the underlying message,
            // which is the only storage for them.
            SetContinuationPoints(new ByteStringCollection(continuationPoints));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNextRequest" /> class.
        /// </summary>
        /// <param name="header">The header of the request.</param>
        /// <param name="continuationPoints">The collection of indicators which mark the nodes to continue browsing.</param>
        public OpcBrowseNextRequest(IOpcServiceRequestHeader header, params byte[][] continuationPoints)
            : this(header, (IEnumerable<byte[]>)continuationPoints)
        {
        }

        /// <summary>
        /// Wraps an existing stack request. Its continuation points are read straight from that
        /// message, so no copy is made here.
        /// </summary>
        internal OpcBrowseNextRequest(BrowseNextRequest request)
            : base(request)
        {
        }

        /// <summary>
        /// Builds a stack request from its parts and routes it through the wrapping constructor.
        /// </summary>
        internal OpcBrowseNextRequest(RequestHeader header, ByteStringCollection continuationPoints)
            : this(new BrowseNextRequest() { RequestHeader = header, ContinuationPoints = continuationPoints })
        {
        }

        /// <summary>
        /// Gets a collection of indicators which mark the nodes to continue browsing.
        /// </summary>
        public ByteStringCollection ContinuationPoints
        {
            // Read-only from outside; the points are set once through the constructor.
            get { return GetContent<BrowseNextRequest>().ContinuationPoints; }
        }

        private void SetContinuationPoints(ByteStringCollection value)
        {
            GetContent<BrowseNextRequest>().ContinuationPoints = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether server should free the continuation point if the value is true.
        /// If false, server should continue to browse.
        /// </summary>
        public bool ReleaseContinuationPoints
        {
            // Reads and writes the flag directly on the underlying message, so a change takes
            // effect on the next send without any rebuild.
            get { return GetContent<BrowseNextRequest>().ReleaseContinuationPoints; }
            set { GetContent<BrowseNextRequest>().ReleaseContinuationPoints = value; }
        }

        /// <summary>
        /// New requests default to continuing the browse. Callers set the flag to true only to free
        /// the points on the server.
        /// </summary>
        private protected override IServiceRequest CreateContentTemplate()
        {
            return new BrowseNextRequest()
            {
                ReleaseContinuationPoints = false,
            };
        }

        /// <summary>
        /// Only a BrowseNextResponse gets the typed wrapper; any other reply falls back to the
        /// generic wrapping of the base class.
        /// </summary>
        private protected override OpcServiceResponse WrapResponse(IServiceResponse response)
        {
            if (response is BrowseNextResponse browseResponse)
            {
                return new OpcBrowseNextResponse(browseResponse);
            }

            return base.WrapResponse(response);
        }
    }
}
