/*
 * Wraps an Opc.Ua.RequestHeader and exposes its timeout and timestamp. When the wrapped header is
 * an OwnedRequestHeader, it also copies that header's endpoints and reads or writes its context
 * and its request back-link. For any other header, those getters return null and the setters do
 * nothing. OpcServiceRequest uses SetRequest so that CreateFromHeader can find the request from
 * the header again.
 */
using System;
using System.Diagnostics;
using System.Net;

namespace Opc.DaldaNix.Services {

	/// <summary>
	/// Stock implementation of the <see cref="IOpcServiceRequestHeader"/> interface used by <see cref="OpcServiceRequest"/>.
	/// </summary>
	[DebuggerDisplay("{Timestamp}")]
	public class OpcServiceRequestHeader : IOpcServiceRequestHeader, IOpcContainer<Opc.Ua.RequestHeader>, IOpcContainer {

		/// <summary>
		/// TimeoutHint and Timestamp read and write this object directly, so any change also shows
		/// in request content that shares this header.
		/// </summary>
		private readonly Opc.Ua.RequestHeader content;
		private readonly EndPoint localEndpoint;
		private readonly EndPoint remoteEndpoint;

		/// <summary>
		/// Initializes a new instance of <see cref="OpcServiceRequestHeader"/> class.
		/// </summary>
		public OpcServiceRequestHeader()
		: this(new Opc.Ua.RequestHeader()) {
		}

		/// <summary>
		/// Initializes a new instance of <see cref="OpcServiceRequestHeader"/> class.
		/// </summary>
		internal OpcServiceRequestHeader(Opc.Ua.RequestHeader content) {
			Guard.ThrowIfNullDeep(content, nameof(content), false);

			this.content = content;

			// The endpoints are copied once, here; for a plain RequestHeader both stay null.
			if (this.content is OwnedRequestHeader ownedHeader) {
				this.localEndpoint = ownedHeader.LocalEndpoint;
				this.remoteEndpoint = ownedHeader.RemoteEndpoint;
			}
		}


		Opc.Ua.RequestHeader IOpcContainer<Opc.Ua.RequestHeader>.Content =>
			this.content;

		/// <inheritdoc />
		object IOpcContainer.Content =>
			this.content;

		/// <inheritdoc />
		public EndPoint LocalEndpoint =>
			this.localEndpoint;

		/// <inheritdoc />
		public EndPoint RemoteEndpoint =>
			this.remoteEndpoint;

		/// <inheritdoc />
		public long TimeoutHint {
			get => this.content.TimeoutHint;
			// Without overflow checking, the uint cast truncates, so -1 becomes 4294967295.
			set => this.content.TimeoutHint = (uint)value;
		}

		/// <inheritdoc />
		public DateTime Timestamp {
			get => this.content.Timestamp;
			set => this.content.Timestamp = value;
		}


		internal OpcContext GetContext() {
			if (this.content is OwnedRequestHeader ownedHeader) {
				return ownedHeader.Context;
			}
			return null;
		}

		internal void SetContext(OpcContext context) {
			if (this.content is OwnedRequestHeader ownedHeader) {
				ownedHeader.Context = context;
			}
		}

		internal OpcServiceRequest GetRequest() {
			if (this.content is OwnedRequestHeader ownedHeader) {
				return ownedHeader.Request;
			}
			return null;
		}

		/// <summary>
		/// For a header that is not owned, this call does nothing, and GetRequest later returns
		/// null.
		/// </summary>
		internal void SetRequest(OpcServiceRequest request) {
			if (this.content is OwnedRequestHeader ownedHeader) {
				ownedHeader.Request = request;
			}
		}
	}
}
