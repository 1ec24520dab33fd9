namespace Opc.DaldaNix.Server
{
	/// <summary>
	/// Defines a continuable OPC UA operation.
	/// </summary>
	internal interface IOpcContinuableOperation
	{
		/// <summary>
		/// Gets or sets the continuation points of the OPC UA operation.
		/// </summary>
		byte[] ContinuationPoint
		{ get; set; }
    }
}
