namespace Opc.DaldaNix.Classic
{
    using System.Collections.Generic;

    /// <summary>
    /// Provides the <see cref="OpcClassicInterface"/> objects for
    /// the OPC Classic specifications.
    /// </summary>
    public static partial class OpcClassicInterfaces
    {
        #region Methods

        /// <summary>
        /// Returns an enumerable collection of all available
        /// OPC Classic interfaces.
        /// </summary>
        /// <returns>
        /// An enumerable collection that contains the
        /// supported OPC Classic interfaces.
        /// </returns>
        public static IEnumerable<OpcClassicInterface> GetAll()
        {
            yield return Ae10;
            yield return Da10;
            yield return Da20;
            yield return Da30;
            yield return Hda10;
        }
        #endregion
    }
}
