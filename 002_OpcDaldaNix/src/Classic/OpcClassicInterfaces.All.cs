/*
 * Yields the five classic interface descriptors in a fixed order.
 */
namespace Opc.DaldaNix.Classic
{
    using System.Collections;
    using System.Collections.Generic;

    public static partial class OpcClassicInterfaces
    {
        /// <summary>
        /// 列出所有OPC服务器可能支持的所有OPC接口类
        /// </summary>
        public static IEnumerable<OpcClassicInterface> All
        {
            // As an iterator, this getter produces the sequence afresh on each enumeration;
            // nothing is cached.
            get
            {
                yield return OpcClassicInterfaces.Ae10;
                yield return OpcClassicInterfaces.Da10;
                yield return OpcClassicInterfaces.Da20;
                yield return OpcClassicInterfaces.Da30;
                yield return OpcClassicInterfaces.Hda10;
            }
        }
    }
}
