/*
 * Lazily yields five classic interface entries in a fixed order, Ae10, Da10, Da20, Da30 and then
 * Hda10, each time it is enumerated.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Classic
{
    public static partial class OpcClassicInterfaces
    {
        #region Methods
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
