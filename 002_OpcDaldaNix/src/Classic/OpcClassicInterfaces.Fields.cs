using System;

namespace Opc.DaldaNix.Classic
{
    public static partial class OpcClassicInterfaces
    {
        #region Fields

        // The identifiers are the component category ids of the OPC Classic specifications.

        /// <summary>
        /// OPC Alarms and Events 1.0.
        /// </summary>
        public static readonly OpcClassicInterface Ae10 = new OpcClassicInterface(
                new Guid("58E13251-AC87-11d1-84D5-00608CB8A7E9"), "Alarms and Events 1.0", "AE", OpcClassicInterfaceCategory.AlarmsAndEvents, new Version(1, 0));

        /// <summary>
        /// OPC Data Access 1.0.
        /// </summary>
        public static readonly OpcClassicInterface Da10 = new OpcClassicInterface(
                new Guid("63D5F430-CFE4-11d1-B2C8-0060083BA1FB"), "Data Access 1.0", "DA", OpcClassicInterfaceCategory.DataAccess, new Version(1, 0));

        /// <summary>
        /// OPC Data Access 2.0.
        /// </summary>
        public static readonly OpcClassicInterface Da20 = new OpcClassicInterface(
                new Guid("63D5F432-CFE4-11d1-B2C8-0060083BA1FB"), "Data Access 2.0", "DA", OpcClassicInterfaceCategory.DataAccess, new Version(2, 0));

        /// <summary>
        /// OPC Data Access 3.0.
        /// </summary>
        public static readonly OpcClassicInterface Da30 = new OpcClassicInterface(
                new Guid("CC603642-66D7-48f1-B69A-B625E73652D7"), "Data Access 3.0", "DA", OpcClassicInterfaceCategory.DataAccess, new Version(3, 0));

        /// <summary>
        /// OPC Historical Data Access 1.0.
        /// </summary>
        public static readonly OpcClassicInterface Hda10 = new OpcClassicInterface(
                new Guid("7DE5B060-E089-11d2-A5E6-000086339399"), "Historical Data Access 1.0", "HDA", OpcClassicInterfaceCategory.HistoricalDataAccess, new Version(1, 0));

        #endregion
    }
}
