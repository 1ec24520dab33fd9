using System.Xml;

namespace Opc.DaldaNix
{
    public abstract partial class OpcDataTypeInfo
    {
        #region Methods

        /// <summary>
        /// Creates the info of a type known only by the encoding of a value: it is named by the
        /// XML name of the value's root element, if any (see <see cref="OpcRawObject"/>).
        /// </summary>
        internal static OpcDataTypeInfo CreateUnknown(OpcEncoding encoding, XmlQualifiedName xmlName)
        {
            return xmlName != null ? new UnknownTypeInfo(null, xmlName) : new UnknownTypeInfo(null);
        }

        #endregion
    }
}
