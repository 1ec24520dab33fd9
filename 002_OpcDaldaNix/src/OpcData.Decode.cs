using System.Xml;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The decoding of raw (still encoded) objects into a static type.
    /// </summary>
    public abstract partial class OpcData
    {
        #region Methods

        /// <summary>
        /// Decodes the encoded body of the raw object into a new instance of <typeparamref name="T"/>.
        /// </summary>
        internal static T Decode<T>(OpcContext context, OpcRawObject value)
            where T : new()
        {
            var body = ((IOpcContainer<ExtensionObject>)value).Content.Body;
            var messageContext = ServiceMessageContext.GlobalContext;

            var decoder = body is XmlElement xmlBody
                ? (IDecoder)(object)new XmlDecoder(xmlBody, messageContext)
                : new BinaryDecoder((byte[])body, messageContext);

            var wrapper = new EncodeableWrapper<T> { Value = new T() };
            wrapper.Decode(decoder);

            return (T)wrapper.Value;
        }

        #endregion
    }
}
