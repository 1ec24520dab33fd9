namespace Opc.DaldaNix.Services
{
	public abstract partial class OpcServiceRequest
	{
		/// <summary>
		/// Checks that the request carries a message of the stack; a request without one is refused
		/// as not decodable, except a header-only request (its service has no message here).
		/// </summary>
		internal void Validate() {
			if (this.content == null && !(this is UnknownServiceRequest))
				throw new Opc.Ua.ServiceResultException(Opc.Ua.StatusCodes.BadDecodingError);
		}
	}
}
