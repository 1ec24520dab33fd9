namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides an implementation of <see cref="IOpcOffNormalAlarm" />.
    /// </summary>
    public class OpcTripAlarm
        : OpcOffNormalAlarm
    {
        /// <summary>
        /// Instantiates the alarm using specified client-side object that represents the node and its cached data.
        /// </summary>
        /// <param name="dataStore">The object that gives access the node data.</param>
        [Android.Runtime.Preserve]
        public OpcTripAlarm(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore)
        {
        }
    }
}
