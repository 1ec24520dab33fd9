/*
 * Wraps a stack AggregateConfiguration object and exposes its settings as properties, with every
 * get and set going straight to that object. The wrapped object is reachable through both
 * IOpcContainer Content implementations.
 */
using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcAggregateConfiguration
        : IOpcContainer<AggregateConfiguration>
    {
        /// <summary>
        /// Holds the reference given to the constructor; the constructor does not copy it, so
        /// setters change that same object.
        /// </summary>
        private AggregateConfiguration m_value; 

        internal OpcAggregateConfiguration(AggregateConfiguration value)
        {
            // Null is rejected here, so the property accessors can dereference m_value without
            // checks.
            ArgumentValidator.NotNull(value, "a", false);
            m_value = value;
        }

        AggregateConfiguration
        IOpcContainer<AggregateConfiguration>.Content {
            get { return m_value; }
        }

        Object IOpcContainer.Content {
            get { return m_value; }
        }

        public byte PercentDataBad {
            get { return m_value.PercentDataBad; }
            set { m_value.PercentDataBad = value; }
        }

        public byte PercentDataGood {
            get { return m_value.PercentDataGood; }
            set { m_value.PercentDataGood = value; }
        }

        public bool TreatUncertainAsBad {
            get { return m_value.TreatUncertainAsBad; }
            set { m_value.TreatUncertainAsBad = value; }
        }

        public bool UseServerCapabilitiesDefaults {
            get { return m_value.UseServerCapabilitiesDefaults; }
            set { m_value.UseServerCapabilitiesDefaults = value; }
        }

        public bool UseSlopedExtrapolation {
            get { return m_value.UseSlopedExtrapolation; }
            set { m_value.UseSlopedExtrapolation = value; }
        }
    }
}
