using System;
using Android.Runtime;
using Opc.Ua;

namespace Opc.DaldaNix {

        /// <summary>
        ///     Represents a limit-based OPC-AE alarm (<see cref="T:Opc.Ua.NodeId"/> =
        ///     <see cref="F:Opc.Ua.ObjectTypeIds.LimitAlarmType"/>)
        /// </summary>
        public class OpcLimitAlarm : OpcAlarmCondition {

                /// <summary>
                ///     Initializes a new instance of the <see cref="OpcLimitAlarm"/> class.
                /// </summary>
                /// <param name="dataStore">
                ///     An <see cref="IOpcReadOnlyNodeDataStore"/> containing the real OPC node
                ///     attribute data.
                /// </param>
                [Preserve]
                public OpcLimitAlarm(IOpcReadOnlyNodeDataStore dataStore)
                        : base(dataStore)
                { }

                /// <summary>Gets the HighHighLimit property value.</summary>
                /// <value>A <see cref="T:System.Double"/> object containing the property value.</value>
                public Double HighHighLimit {

                        get {
                                // The limit is read by browse name from the data store. When the
                                // limit is absent or is not a Double, the result is 0.0, which
                                // cannot be told apart from a real limit of 0.
                                return DataStore.Get<Double>("HighHighLimit");
                        }
                }

                /// <summary>Gets the HighLimit property value.</summary>
                /// <value>A <see cref="T:System.Double"/> object containing the property value.</value>
                public Double HighLimit {

                        get {
                                return DataStore.Get<Double>("HighLimit");
                        }
                }

                /// <summary>Gets the LowLimit property value.</summary>
                /// <value>A <see cref="T:System.Double"/> object containing the property value.</value>
                public Double LowLimit {

                        get {
                                return DataStore.Get<Double>("LowLimit");
                        }
                }

                /// <summary>Gets the LowLowLimit property value.</summary>
                /// <value>A <see cref="T:System.Double"/> object containing the property value.</value>
                public Double LowLowLimit {

                        get {
                                return DataStore.Get<Double>("LowLowLimit");
                        }
                }
        }
}
