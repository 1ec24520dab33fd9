namespace Opc.DaldaNix.Server
{
    using Opc.Ua;
    using Opc.DaldaNix;
    using System;
    using System.Diagnostics;

    /// <summary>Represents information about the requests executed for a service method.</summary>
    [DebuggerDisplay("TotalCalls = {TotalCalls}, FailedCalls = {FailedCalls}")]
    public class OpcServiceCounter : IOpcContainer<ServiceCounterDataType>, IOpcContainer
    {
        // The source of the native counter data type.
        private readonly Func<ServiceCounterDataType> m_source;

        /// <summary>Initializes a new instance of the <see cref="OpcServiceCounter"/> class.</summary>
        internal OpcServiceCounter(Func<ServiceCounterDataType> source)
        {
            ArgumentGuard.NotNull(source, "source", false);
            m_source = source;
        }

        #region Interface: IOpcContainer<ServiceCounterDataType>

        /// <summary>Gets the native <see cref="ServiceCounterDataType"/> object.</summary>
        ServiceCounterDataType IOpcContainer<ServiceCounterDataType>.Content
        {
            get { return m_source(); }
        }

        /// <summary>Gets the native object.</summary>
        Object IOpcContainer.Content
        {
            get { return m_source(); }
        }

        #endregion

        #region Properties

        /// <summary>Gets the total number of failed calls.</summary>
        public Int64 FailedCalls
        {
            // The source is read on every access, so values are live; a null source result counts
            // as zero calls.
            get { return m_source()?.ErrorCount ?? 0U; }
        }

        /// <summary>Gets the total number of calls.</summary>
        public Int64 TotalCalls
        {
            // The unsigned native count widens to Int64 without overflow.
            get { return m_source()?.TotalCount ?? 0U; }
        }

        #endregion
    }
}
