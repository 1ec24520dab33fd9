using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a current value a <see cref="OpcPropertyNode{T}"/> instances.
    /// </summary>
    /// 
    /// <typeparam name="T">
    /// The type of the value to wrap.
    /// </typeparam>
    public class OpcPropertyValue<T> : OpcVariableValue<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyValue{T}"/> class.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value of the current value.
        /// </param>
        public OpcPropertyValue(T value)
            : base(value)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyValue{T}"/> class.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value of the current value.
        /// </param>
        /// <param name="timestamp">
        /// The time stamp of the current value.
        /// </param>
        public OpcPropertyValue(T value, DateTime timestamp)
            : base(value, timestamp)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyValue{T}"/> class.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value of the current value.
        /// </param>
        /// <param name="timestamp">
        /// The time stamp of the current value.
        /// </param>
        /// <param name="status">
        /// An object that specifies the status of the value.
        /// </param>
        public OpcPropertyValue(T value, DateTime timestamp, OpcStatus status)
            : base(value, timestamp, status)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyValue{T}"/> class.
        /// </summary>
        /// 
        /// <param name="value">
        /// The value of the current value.
        /// </param>
        /// <param name="timestamp">
        /// The time stamp of the current value.
        /// </param>
        /// <param name="statusCode">
        /// An object that specifies the status code of the value.
        /// </param>
        [CLSCompliant(false)]
        public OpcPropertyValue(T value, DateTime timestamp, OpcStatusCode statusCode)
            : base(value, timestamp, statusCode)
        { }
    }
}
