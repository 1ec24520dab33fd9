using System.Text;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents a surrogate for a <see cref="OpcDataObject"/> type.
    /// </summary>
    public abstract class OpcDataSurrogate {
        /// <summary>
        /// Set once at construction; subclasses supply it through the protected constructor.
        /// </summary>
        private readonly string encodingId;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataSurrogate"/> class.
        /// </summary>
        /// <param name="encodingId">The encoding id of the surrogate type.</param>
        protected OpcDataSurrogate(string encodingId) {
            this.encodingId = encodingId;
        }
        /// <summary>
        /// Gets the encoding id of the surrogate type.
        /// </summary>
        public string EncodingId {
            get { return encodingId; }
        }

        /// <summary>
        /// T must have a parameterless constructor because a throwaway instance is created only to
        /// read its EncodingId.
        /// </summary>
        internal sealed class Encoding<T>
          : OpcData.EncodeableWrapper<OpcDataObject>
          where T : OpcDataSurrogate, new() {
            /// <summary>
            /// Resolves the <see cref="IOpcDataTypeInfo"/> of the surrogate type.
            /// </summary>
            protected override IOpcDataTypeInfo ResolveTypeInfo() {
                var context = GetServiceContext();
                if (context != null) {
                    var surrogate = new T();
                    // An unparsable encoding id, a missing service context or a missing resolver
                    // all fall back to the base resolution.
                    if (OpcNodeId.TryParse(surrogate.EncodingId, out OpcNodeId value)) {
                        Opc.Ua.NodeId id = ContainerUnwrapper.Resolve<IOpcContainer<Opc.Ua.NodeId>>(value).Content;
                        if (context.ResolveTypeData != null) {
                            // A resolver result that is not an IOpcDataTypeInfo becomes null and
                            // is returned as null; it does not fall back to the base.
                            var info = context.ResolveTypeData(id) as IOpcDataTypeInfo;
                            return info;
                        }
                    }
                }
                return base.ResolveTypeInfo();
            }
        }
    }
}
