namespace Opc.DaldaNix.Services
{
	public abstract partial class OpcServiceRequest
	{
		/// <summary>
		/// Checks that the request carries a message of the stack; a request without one is refused
		/// as not decodable.
		/// </summary>
		internal void Validate() {
			if (this.content == null)
				throw new Opc.Ua.ServiceResultException(Opc.Ua.StatusCodes.BadDecodingError);
		}
	}
}
