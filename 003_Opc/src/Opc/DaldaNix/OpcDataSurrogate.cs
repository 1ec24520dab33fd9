/*
 * Base for surrogate types identified by an encoding id string. Its nested resolver creates a
 * temporary T0 to read that id, parses it as a node id and asks the service context's
 * ResolveTypeData delegate for the matching type info.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    public abstract class OpcDataSurrogate
    {
        private readonly string m_encodingId;

        protected OpcDataSurrogate(string encodingId)
        {
            this.m_encodingId = encodingId;
        }

        public string EncodingId
        {
            get { return this.m_encodingId; }
        }

        internal sealed class SurrogateDataTypeResolver<T0> : OpcData.EncodeableWrapper<OpcDataObject>
            where T0 : OpcDataSurrogate, new()
        {
            /// <summary>
            /// Falls back to base resolution when there is no context, the id does not parse or no
            /// delegate is set. A delegate result that is not an IOpcDataTypeInfo becomes null,
            /// with no fallback.
            /// </summary>
            protected override IOpcDataTypeInfo ResolveTypeInfo()
            {
                var messageContext = this.GetServiceContext();

                if (messageContext != null)
                {
                    if (OpcNodeId.TryParse(new T0().EncodingId, out var nodeId))
                    {
                        var content = ObjectExtensions.Identity<IOpcContainer<NodeId>>(nodeId).Content;
                        var resolver = messageContext.ResolveTypeData;

                        if (resolver != null)
                        {
                            return resolver(content) as IOpcDataTypeInfo;
                        }
                    }
                }

                return base.ResolveTypeInfo();
            }
        }
    }
}
