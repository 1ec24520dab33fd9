namespace Opc.DaldaNix.Services {
	/// <summary>
	/// Serves as the base class for commands exchanged within service requests and responses.
	/// </summary>
	public abstract class OpcServiceCommand {

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServiceCommand"/> class.
		/// </summary>
		protected OpcServiceCommand() {
		}
	}
}
