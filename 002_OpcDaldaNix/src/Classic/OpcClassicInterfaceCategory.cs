namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// Contains the enumerate values that specify the different kinds of category
    /// provided by an OPC server.
    /// </summary>
    public enum OpcClassicInterfaceCategory
    {
        /// <summary>
        /// The interface category contains a list of alarm event supporting interfaces.
        /// </summary>
        AlarmsAndEvents = 0,

        /// <summary>
        /// The interface category contains a list of data access supporting interfaces.
        /// </summary>
        DataAccess = 2,

        /// <summary>
        /// The interface category contains a list of historical data access supporting
        /// interfaces.
        /// </summary>
        HistoricalDataAccess = 4
    }
}
