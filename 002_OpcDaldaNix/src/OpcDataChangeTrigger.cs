namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the changes that report a data change; the values of the OPC UA specification.
    /// </summary>
    public enum OpcDataChangeTrigger
    {
        /// <summary>
        /// A change of the status is reported.
        /// </summary>
        Status = 0,
        /// <summary>
        /// A change of the status or the value is reported.
        /// </summary>
        StatusValue = 1,
        /// <summary>
        /// A change of the status, the value or the source timestamp is reported.
        /// </summary>
        StatusValueTimestamp = 2
    }
}
