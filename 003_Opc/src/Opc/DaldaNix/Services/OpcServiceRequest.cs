using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Opc.DaldaNix.Services {
	/// <summary>
	/// Serves as the base class for service requests used for communicating with a server.
	/// </summary>
	/// <seealso cref="IOpcServiceRequest"/>
	public abstract partial class OpcServiceRequest : IOpcServiceRequest, IOpcContainer<Opc.Ua.IServiceRequest>, IOpcContainer {

		/// <summary>
		/// Returns the <see cref="OpcServiceRequest"/> associated with the header or creates a new instance of it.
		/// </summary>
		/// <param name="header">
		/// The request header that contains the header information related to the service request.
		/// </param>
		/// <returns>
		/// An instance of the <see cref="OpcServiceRequest"/> class.
		/// </returns>
		internal static OpcServiceRequest CreateFromHeader(Opc.Ua.RequestHeader header) {
			// Prefers the request already tied to an owned header, so a response can be traced
			// back to its original wrapper. Otherwise it wraps the header in an
			// UnknownServiceRequest.
			OpcServiceRequest serviceRequest = null;

			if (header is OwnedRequestHeader ownedHeader) {
				serviceRequest = ownedHeader.Request;
			}

			if (serviceRequest == null) {
				serviceRequest = new UnknownServiceRequest(header);
			}
			return serviceRequest;
		}

		/// <summary>
		/// Returns an instance of the <see cref="IOpcServiceResponse"/> interface containing the service request used by the target service.
		/// </summary>
		internal OpcServiceResponse ProcessResponse(Opc.Ua.IServiceResponse content) {
			// Links the response header back to this request after wrapping, so the response can
			// reach its request.
			OpcServiceResponse response = this.WrapResponse(content);

			if (response.Header is OpcServiceResponseHeader responseHeader) {
				responseHeader.SetRequest(this);
			}
			return response;
		}


		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly Opc.Ua.IServiceRequest content;
		private IOpcServiceRequestHeader requestHeader;
		private string cachedServiceName;


		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServiceRequest"/> class.
		/// </summary>
		protected OpcServiceRequest() {
			// Content is built before the header here, so InitializeContent sees no header yet and
			// gives the content a fresh RequestHeader. CreateHeader then wraps that same instance.
			content = this.InitializeContent();
			requestHeader = CreateHeader();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServiceRequest"/> class.
		/// </summary>
		/// <param name="header">
		/// The context and metadata needed to process a service request.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="header"/> is <see langword="null"/>.
		/// </exception>
		protected OpcServiceRequest(IOpcServiceRequestHeader header) {
			// The header is stored and bound before InitializeContent runs, so the new content
			// takes over the header's stack RequestHeader instead of a fresh one.
			Guard.ThrowIfNullDeep(header, nameof(header), false);

			this.requestHeader = header;

			if (header is OpcServiceRequestHeader serviceHeader) {
				serviceHeader.SetRequest(this);
			}

			content = this.InitializeContent();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServiceRequest"/> class.
		/// </summary>
		/// <param name="content">The object containing the service request.</param>
		private protected OpcServiceRequest(Opc.Ua.IServiceRequest content) {
			// Used when wrapping a stack message. The header is then derived from the message's
			// own RequestHeader.
			Guard.ThrowIfNullDeep(content, nameof(content), false);

			this.content = content;
			requestHeader = CreateHeader();
		}


		Opc.Ua.IServiceRequest IOpcContainer<Opc.Ua.IServiceRequest>.Content {
			get { return content; }
		}

		object IOpcContainer.Content {
			get { return this.content; }
		}

		/// <summary>
		/// The context and metadata needed to process a service request.
		/// </summary>
		public IOpcServiceRequestHeader Header {
			// If the content's RequestHeader has been replaced, a new wrapper is built so Header
			// never refers to a stale stack header. Headers that are not OpcServiceRequestHeader
			// are never checked.
			get {
				if (this.content != null) {
					// Keep header synchronized with content.
					if (requestHeader is OpcServiceRequestHeader serviceHeader
					    && ContainerExtensions.GetContent<Opc.Ua.RequestHeader>(serviceHeader) != content.RequestHeader) {
						requestHeader = CreateHeader();
					}
				}
				return requestHeader;
			}
		}

		/// <summary>
		/// The name of the service that this request instructs.
		/// </summary>
		public string ServiceName {
			// Computed once and cached. For example, OpcReadNodesRequest gives "ReadNodes", and an
			// unknown request uses the stack type name, so ReadRequest gives "Read".
			get {
				if (this.cachedServiceName == null) {
					var serviceName = GetType().Name;
					if (this is UnknownServiceRequest && content != null) {
						serviceName = content.GetType().Name;
					}
					if (serviceName.StartsWith("Opc", StringComparison.Ordinal)) {
						serviceName = serviceName.Substring(3);
					}
					if (serviceName.EndsWith("Request", StringComparison.Ordinal)) {
						serviceName = serviceName.Substring(0, serviceName.Length - 7);
					}
					this.cachedServiceName = serviceName;
				}
				return this.cachedServiceName;
			}
		}


		/// <summary>
		/// Makes the content and the header share one RequestHeader instance and binds the header
		/// to this request. It must run after content is set for that sharing to apply.
		/// </summary>
		protected IOpcServiceRequestHeader CreateHeader() {
			var header = CreateHeaderCore();

			if (header is OpcServiceRequestHeader serviceHeader) {
				if (this.content != null) {
					// Ensure content has request header and its same as header.
					var requestHeader = ContainerExtensions.GetContent<Opc.Ua.RequestHeader>(serviceHeader);

					if (this.content.RequestHeader != requestHeader) {
						this.content.RequestHeader = requestHeader;
					}
				}
				serviceHeader.SetRequest(this);
			}
			return header;
		}

		/// <summary>
		/// Wraps the content's existing header when there is one, so both refer to the same stack
		/// object.
		/// </summary>
		protected virtual IOpcServiceRequestHeader CreateHeaderCore() {
			var requestHeader = this.content?.RequestHeader;

			if (requestHeader == null) {
				return new OpcServiceRequestHeader();
			}
			return new OpcServiceRequestHeader(requestHeader);
		}

		/// <summary>
		/// Only fills in a missing RequestHeader. A header already set by the template is kept even
		/// when it differs from the wrapper header.
		/// </summary>
		private protected Opc.Ua.IServiceRequest InitializeContent() {
			var content = CreateContentTemplate();

			if (content != null) {
				var requestHeader = ContainerExtensions.GetContent<Opc.Ua.RequestHeader>(this.requestHeader as OpcServiceRequestHeader);

				if (content.RequestHeader == null) {
					if (requestHeader == null) {
						requestHeader = new Opc.Ua.RequestHeader();
					}
					content.RequestHeader = requestHeader;
				}
			}
			return content;
		}

		private protected virtual Opc.Ua.IServiceRequest CreateContentTemplate() {
			return null;
		}

		/// <summary>
		/// The default for requests that do not know their response type: the result carries no
		/// results.
		/// </summary>
		private protected virtual OpcServiceResponse WrapResponse(Opc.Ua.IServiceResponse content) {
			return new OpcServiceResponse.EmptyServiceResponse(content);
		}

		private protected T GetContent<T>() where T : class, Opc.Ua.IServiceRequest {
			return this.content as T;
		}


		internal sealed class UnknownServiceRequest : OpcServiceRequest {

			public UnknownServiceRequest() {
			}

			public UnknownServiceRequest(Opc.Ua.RequestHeader header)
			: base(new OpcServiceRequestHeader(header)) {
			}

			public UnknownServiceRequest(Opc.Ua.IServiceRequest content)
			: base(content) {
			}

			public override string ToString() {
				var requestContent = ContainerExtensions.GetContent<Opc.Ua.IServiceRequest>(this);

				if (requestContent == null) {
					return base.ToString();
				}
				return TypeHierarchy.GetTypeName(requestContent.GetType());
			}

			private protected sealed override OpcServiceResponse WrapResponse(Opc.Ua.IServiceResponse content) {
				return new OpcServiceResponse.EmptyServiceResponse(content);
			}
		}
	}
}
