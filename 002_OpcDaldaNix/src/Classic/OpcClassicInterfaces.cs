/*
 * Lazily yields the five classic interface descriptors Ae10, Da10, Da20, Da30 and Hda10, always in
 * that order.
 */
using System.Collections;
using System.Collections.Generic;
namespace Opc.DaldaNix.Classic;
public static partial class OpcClassicInterfaces {
    public static IEnumerable<OpcClassicInterface> GetEnumerator() {
        yield return Ae10;
        yield return Da10;
        yield return Da20;
        yield return Da30;
        yield return Hda10;
    }
}
