using System;
using System.Diagnostics;
using System.Xml;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a structure that can be decoded based on the rules of the 
    /// type (class or structure) provided.
    /// </summary>
    public sealed class OpcRawObject : IOpcContainer<ExtensionObject>, IOpcContainer
    {
        /// <summary>
        /// Holds an extension object whose body is still encoded, either as bytes or as XML.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ExtensionObject content;

        private OpcEncoding encoding;
        private OpcDataTypeInfo typeInfo;

        internal OpcRawObject(ExtensionObject content)
        {
            OpcValidation.CheckParameter(content);

            this.content = content;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ExtensionObject IOpcContainer<ExtensionObject>.Content => this.content;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => this.content;

        /// <summary>
        /// Gets the encoding of the raw object.
        /// </summary>
        public OpcEncoding Encoding
        {
            get
            {
                if (this.encoding == null)
                {
                    // An XmlElement body selects Xml. Any other body, such as a byte array,
                    // selects Binary. The type id is taken from the extension object.
                    this.encoding = new OpcEncoding(
                        new OpcNodeId(this.content.TypeId),
                        this.content.Body is XmlElement
                            ? OpcEncodingType.Xml
                            : OpcEncodingType.Binary);
                }

                return this.encoding;
            }
        }

        /// <summary>
        /// Retrieves the raw data of the object.
        /// </summary>
        public object RawData => this.content.Body;

        /// <summary>
        /// Only byte-array and XmlElement bodies count as raw. A null value or null body gives
        /// false.
        /// </summary>
        internal static bool IsRaw(ExtensionObject value)
        {
            object body = value?.Body;
            return body is byte[]
                || body is XmlElement;
        }

        /// <summary>
        /// Decodes the object into the specified static type.
        /// </summary>
        /// <returns>
        /// The decoded value of the object as an instance of the <typeparamref name="T"/>.
        /// </returns>
        public T Decode<T>(OpcContext context)
            where T : new()
        {
            // Decoding is delegated to OpcData. T needs a parameterless constructor to receive the
            // fields.
            return OpcData.Decode<T>(context, this);
        }

        public OpcDataTypeInfo GetTypeInfo()
        {
            if (this.typeInfo == null)
            {
                XmlQualifiedName xmlNodeId = null;

                // For XML bodies, the root element's local name and namespace identify the type.
                // Binary bodies leave the name null.
                if (this.content.Body is XmlElement xmlObject)
                {
                    xmlNodeId = new XmlQualifiedName(xmlObject.LocalName, xmlObject.NamespaceURI);
                }

                // No decoded type is available here, so an unknown type info is built from the
                // encoding and cached for later calls.
                this.typeInfo = OpcDataTypeInfo.CreateUnknown(this.Encoding, xmlNodeId);
            }

            return this.typeInfo;
        }

        /// <summary>
        /// Returns a string that represents the current <see cref="OpcRawObject"/> object.
        /// </summary>
        /// <returns>
        /// A string that represents the current <see cref="OpcRawObject"/> object.
        /// </returns>
        public override string ToString()
        {
            return String.Format("[Encoding: {0}]", this.Encoding);
        }
    }
}
