namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies how the exception deviation of a historizing node is given; the values of the
    /// ExceptionDeviationFormat of the OPC UA specification.
    /// </summary>
    public enum OpcExceptionDeviationFormat
    {
        /// <summary>
        /// An absolute value.
        /// </summary>
        AbsoluteValue = 0,
        /// <summary>
        /// A percentage of the value.
        /// </summary>
        PercentOfValue = 1,
        /// <summary>
        /// A percentage of the instrument range.
        /// </summary>
        PercentOfRange = 2,
        /// <summary>
        /// A percentage of the engineering units range.
        /// </summary>
        PercentOfEURange = 3,
        /// <summary>
        /// The format is not known.
        /// </summary>
        Unknown = 4
    }
}
