using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace Opc.DaldaNix.Services {
	/// <summary>
	/// Serves as the base class for service responses created by a server.
	/// </summary>
	/// <seealso cref="IOpcServiceResponse"/>
	public abstract partial class OpcServiceResponse : IOpcServiceResponse, IOpcContainer<Opc.Ua.IServiceResponse>, IOpcContainer {

		/// <summary>
		/// One result for each item of the response. GetResultExceptions turns the bad ones into
		/// exceptions.
		/// </summary>
		public abstract IEnumerable<OpcResult> GetResults();

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly Opc.Ua.IServiceResponse responseContent;
		private IOpcServiceResponseHeader responseHeader;
		private string cachedServiceName;
		private Opc.Ua.DiagnosticInfoCollection diagnosticInfoData;

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServiceResponse"/> class.
		/// </summary>
		protected OpcServiceResponse() {
			responseContent = this.InitializeContent();
			responseHeader = CreateHeader();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServiceResponse"/> class.
		/// </summary>
		/// <param name="header">
		/// The context and metadata needed to process a service response.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="header"/> is <see langword="null"/>.
		/// </exception>
		protected OpcServiceResponse(IOpcServiceResponseHeader header)
		: this(header, null) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServiceResponse"/> class.
		/// </summary>
		/// <param name="header">
		/// The context and metadata needed to process a service response.
		/// </param>
		/// <param name="diagnosticInfos">
		/// List of diagnostic information associated with <see cref="OpcServiceResponse"/>.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="header"/> is <see langword="null"/>.
		/// </exception>
		protected OpcServiceResponse(IOpcServiceResponseHeader header, Opc.Ua.DiagnosticInfoCollection diagnosticInfos) {
			// The header is bound before InitializeContent runs, so the content takes over this
			// header's ResponseHeader.
			Guard.ThrowIfNullDeep(header, nameof(header), false);

			this.responseHeader = header;

			if (header is OpcServiceResponseHeader serviceHeader) {
				serviceHeader.SetResponse(this);
			}

			// Diagnostics are never null on this path. An empty collection is used when none is
			// given.
			if (diagnosticInfos == null) {
				diagnosticInfos = new Opc.Ua.DiagnosticInfoCollection();
			}
			DiagnosticInfos = diagnosticInfos;

			responseContent = this.InitializeContent();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServiceResponse"/> class.
		/// </summary>
		/// <param name="content">The object containing the service response.</param>
		private protected OpcServiceResponse(Opc.Ua.IServiceResponse content) {
			// Used when wrapping a received stack message. The header is derived from that
			// message's ResponseHeader.
			Guard.ThrowIfNullDeep(content, nameof(content), false);

			this.responseContent = content;
			responseHeader = CreateHeader();
		}


		Opc.Ua.IServiceResponse IOpcContainer<Opc.Ua.IServiceResponse>.Content {
			get { return this.responseContent; }
		}

		object IOpcContainer.Content {
			get { return this.responseContent; }
		}

		/// <summary>
		/// A list of diagnostic information associated with this <see cref="OpcServiceResponse"/>.
		/// </summary>
		[CLSCompliant(false)]
		public Opc.Ua.DiagnosticInfoCollection DiagnosticInfos {
			get => this.diagnosticInfoData;
			protected set => this.diagnosticInfoData = value;
		}

		/// <summary>
		/// An <see cref="OpcException"/> object containing an exception from this <see cref="OpcServiceResponse"/>.
		/// </summary>
		public OpcException Exception {
			// A new exception object is created on every access, and it exists only when the
			// header result is bad.
			get {
				var result = Header?.Result;
				
				if (result != null && result.IsBad) {
					return new OpcException(result);
				}
				return null;
			}
		}

		/// <summary>
		/// Returns an object containing the context and metadata needed to process a service response.
		/// </summary>
		/// <returns>
		/// An instance of the <see cref="IOpcServiceResponseHeader"/> interface that contains the header 
		/// information related to the service response.
		/// </returns>
		public IOpcServiceResponseHeader Header {
			// Rebuilds the wrapper when the content's ResponseHeader has been swapped, so Header
			// reflects the message that was actually received.
			get {
				if (this.responseContent != null) {
					// Keep header synchronized with content.
					if (responseHeader is OpcServiceResponseHeader serviceHeader
					    && ContainerExtensions.GetContent<Opc.Ua.ResponseHeader>(serviceHeader) != responseContent.ResponseHeader) {
						responseHeader = CreateHeader();
					}
				}
				return responseHeader;
			}
		}

		/// <summary>
		/// The name of the service that this response responds to.
		/// </summary>
		public string ServiceName {
			// Cached after the first call. For example, OpcReadNodesResponse gives "ReadNodes",
			// and an empty response uses the stack type name, so ReadResponse gives "Read".
			get {
				if (this.cachedServiceName == null) {
					var serviceName = GetType().Name;
					if (this is EmptyServiceResponse) {
						serviceName = responseContent.GetType().Name;
					}
					if (serviceName.StartsWith("Opc", StringComparison.Ordinal)) {
						serviceName = serviceName.Substring(3);
					}
					if (serviceName.EndsWith("Response", StringComparison.Ordinal)) {
						serviceName = serviceName.Substring(0, serviceName.Length - 8);
					}
					this.cachedServiceName = serviceName;
				}
				return this.cachedServiceName;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="OpcClient.CallService(OpcServiceRequest)"/>
		/// was successful.
		/// </summary>
		public virtual bool Success {
			// A missing header or result counts as failure, not success.
			get => Header?.Result?.IsGood ?? false;
		}

		/// <summary>
		/// Retrieves enumeration with all individual exceptions.
		/// </summary>
		/// <returns>
		/// The enumeration with all individual exceptions.
		/// </returns>
		public IEnumerable<OpcException> GetResultExceptions() {
			// Lazy: GetResults is enumerated only when the caller iterates, so a null result
			// collection throws at that point.
			var results = GetResults();

			if (results != null) {
				foreach (var result in results) {
					if (result != null && result.IsBad) {
						yield return new OpcException(result);
					}
				}
			}
		}


		/// <summary>
		/// Makes the content and the header share one ResponseHeader and binds the header to this
		/// response.
		/// </summary>
		protected IOpcServiceResponseHeader CreateHeader() {
			var header = CreateHeaderCore();

			if (header is OpcServiceResponseHeader serviceHeader) {
				if (this.responseContent != null) {
					// Ensure content has response and its same as header.
					var responseHeader = ContainerExtensions.GetContent<Opc.Ua.ResponseHeader>(serviceHeader);

					if (this.responseContent.ResponseHeader != responseHeader) {
						this.responseContent.ResponseHeader = responseHeader;
					}
				}
				serviceHeader.SetResponse(this);
			}
			return header;
		}

		protected virtual IOpcServiceResponseHeader CreateHeaderCore() {
			var responseHeader = this.responseContent?.ResponseHeader;

			if (responseHeader == null) {
				return new OpcServiceResponseHeader();
			}
			return new OpcServiceResponseHeader(responseHeader);
		}

		/// <summary>
		/// Only fills in a missing ResponseHeader. Called from the header constructor after
		/// responseHeader has been set.
		/// </summary>
		private protected Opc.Ua.IServiceResponse InitializeContent() {
			var content = CreateContent();

			if (content != null) {
				var responseHeader = ContainerExtensions.GetContent<Opc.Ua.ResponseHeader>(this.responseHeader as OpcServiceResponseHeader);

				if (content.ResponseHeader == null) {
					if (responseHeader == null) {
						responseHeader = new Opc.Ua.ResponseHeader();
					}
					content.ResponseHeader = responseHeader;
				}
			}
			return content;
		}

		/// <summary>
		/// Called from the base constructors before derived fields are set, which is why overrides
		/// read Results and DiagnosticInfos that may still be null.
		/// </summary>
		private protected virtual Opc.Ua.IServiceResponse CreateContent() {
			return null;
		}

		private protected T GetContent<T>() where T : class, Opc.Ua.IServiceResponse {
			return this.responseContent as T;
		}


		/// <summary>
		/// Used for responses that have no typed wrapper. It never reports any results for the
		/// individual items.
		/// </summary>
		internal sealed class EmptyServiceResponse : OpcServiceResponse {

			public EmptyServiceResponse() {
			}

			public EmptyServiceResponse(Opc.Ua.ResponseHeader header)
			: base(new OpcServiceResponseHeader(header)) {
			}

			public EmptyServiceResponse(Opc.Ua.IServiceResponse content)
			: base(content) {
			}

			public override IEnumerable<OpcResult> GetResults() {
				yield break;
			}

			public override string ToString() {
				var content = ContainerExtensions.GetContent<Opc.Ua.IServiceResponse>(this);

				if (content == null) {
					return base.ToString();
				}
				return TypeHierarchy.GetTypeName(content.GetType());
			}
		}
	}
}
