/*
 * Wraps an OPC UA ExtensionObject whose body is still encoded, either as a byte array or as an
 * XmlElement, and describes that encoding without decoding it. Encoding and GetTypeInfo are worked
 * out on first use from the kind of body and the object's TypeId, then cached in two mutable
 * fields. Decode hands the wrapper to OpcData to produce a typed value.
 */
using System.Xml;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    public sealed class OpcRawObject : IOpcContainer<Opc.Ua.ExtensionObject>, IOpcContainer
    {
        #region Private Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Opc.Ua.ExtensionObject content;
        private OpcEncoding encoding;
        private OpcDataTypeInfo typeInfo;

        #endregion Private Fields

        #region Internal Constructors

        internal OpcRawObject(Opc.Ua.ExtensionObject content)
        {
            Ensure.IsNotNull(content, nameof(content));
            this.content = content;
        }

        #endregion Internal Constructors

        #region Private Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Opc.Ua.ExtensionObject IOpcContainer<Opc.Ua.ExtensionObject>.Content
        {
            get => this.content;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content
        {
            get => this.content;
        }

        #endregion Private Properties

        #region Public Properties

        /// <summary>
        /// An XmlElement body gives Xml and any other body gives Binary; the encoding's node id
        /// comes from the ExtensionObject's TypeId.
        /// </summary>
        public OpcEncoding Encoding
        {
            get
            {
                if (this.encoding == null)
                {
                    OpcEncodingType type = OpcEncodingType.Binary;
                    if (this.content.Body is XmlElement)
                    {
                        type = OpcEncodingType.Xml;
                    }
                    this.encoding = new OpcEncoding(new OpcNodeId(this.content.TypeId), type);
                }
                return this.encoding;
            }
        }

        public object RawData { get => this.content.Body; }

        #endregion Public Properties

        #region Internal Methods

        /// <summary>
        /// A null value, or a body that is neither byte[] nor XmlElement, gives false.
        /// </summary>
        internal static bool IsRaw(Opc.Ua.ExtensionObject value)
        {
            object body = value?.Body;
            return body is byte[] || body is XmlElement;
        }

        #endregion Internal Methods

        #region Public Methods

        /// <summary>
        /// For an XML body, the root element's local name and namespace name the encoding; other
        /// bodies pass null. The result comes from OpcDataTypeInfo.CreateUnknown with the cached
        /// Encoding.
        /// </summary>
        public OpcDataTypeInfo GetTypeInfo()
        {
            if (this.typeInfo == null)
            {
                XmlQualifiedName encodingType = null;

                if (this.content.Body is XmlElement xml) {
                    encodingType = new XmlQualifiedName(xml.LocalName, xml.NamespaceURI);
                }

                this.typeInfo = OpcDataTypeInfo.CreateUnknown(this.Encoding, encodingType);
            }
            
            return this.typeInfo;
        }

        public override string ToString()
        {
            return string.Format("Raw {0}", this.Encoding);
        }

        public T Decode<T>(OpcContext context) where T : new()
        {
            return OpcData.Decode<T>(context, this);
        }

        #endregion Public Methods
    }
}
