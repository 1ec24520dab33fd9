namespace Opc.DaldaNix
{
    /// <summary>
    ///     Represents the OPC Data Access <c>DISCRETE_ALARM</c> 
    ///     event type model.<br/>
    ///     <br/>
    ///     Please use <see cref="OpcDiscreteAlarmNode"/> for
    ///     constructing the server-side event node.
    /// </summary>
    public class OpcDiscreteAlarm : OpcAlarmCondition
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcDiscreteAlarm"/> class.
        /// </summary>
        /// <param name="dataStore">
        ///     A readonly data store representing the source event fields.
        /// </param>
        [DataStoreConstructor]
        public OpcDiscreteAlarm(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore) {
        }

        #endregion
    }
}
