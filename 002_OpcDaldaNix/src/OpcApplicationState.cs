namespace Opc.DaldaNix
{
	/// <summary>
	/// Specifies the state of an OPC application.
	/// </summary>
	public enum OpcApplicationState
		: int
	{
		/// <summary>
		/// The state is uninitialized. The application has not been created.
		/// </summary>
		Created = 0,

		/// <summary>
		/// The application has been created successfully.
		/// </summary>
		Inactive = 1,

		/// <summary>
		/// The application is servicing requests.
		/// </summary>
		Active = 2,

		/// <summary>
		/// The application is loaded but it will not service any requests.
		/// </summary>
		Paused = 3
	}
}
