/*
 * Generic base for service responses that carry a typed result object next to the header and
 * diagnostics. Each derived response picks its own result type T.
 */
namespace Opc.DaldaNix.Services
{
	using Opc.Ua;

	public abstract class OpcServiceResponse<T> : OpcServiceResponse where T : class, new()
	{
		private T results;

		protected OpcServiceResponse() : this(new OpcServiceResponseHeader())
		{
		}

		protected OpcServiceResponse(IOpcServiceResponseHeader header) : this(header, null)
		{
		}

		protected OpcServiceResponse(IOpcServiceResponseHeader header, DiagnosticInfoCollection diagnosticInfos) : this(header, default(T), diagnosticInfos)
		{
		}

		protected OpcServiceResponse(IOpcServiceResponseHeader header, T results, DiagnosticInfoCollection diagnosticInfos) : base(header, diagnosticInfos)
		{
			T value = results;
			
			// A null result, including the default(T) passed on by the shorter constructors, is
			// replaced by a new empty T. The constructor taking IServiceResponse skips this step,
			// so Results can still be null on that path.
			if (results == null)
			{
				value = new T();
			}

			this.Results = value;
		}

		private protected OpcServiceResponse(IServiceResponse response) : base(response)
		{
		}

		public T Results
		{
			get
			{
				return this.results;
			}
			protected set
			{
				this.results = value;
			}
		}
	}
}
