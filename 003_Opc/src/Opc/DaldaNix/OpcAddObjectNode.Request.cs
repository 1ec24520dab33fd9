/*
 * Wraps OpcAddObjectNode in a sealed nested type that the client can build from an object type and
 * a name. Each of its constructors hands its arguments unchanged to the base constructor with the
 * same parameter list. It adds no state or behaviour of its own.
 */
namespace Opc.DaldaNix
{
    public partial class OpcAddObjectNode
    {
        /// <summary>
        /// The object node the client adds by its <see cref="OpcObjectType"/> (opens the
        /// type-based constructors to the client).
        /// </summary>
        internal sealed class ObjectNodeRequest : OpcAddObjectNode
        {
            /// <summary>
            /// Only the type and the name are given here; the other base parameters are set by the
            /// base constructor.
            /// </summary>
            public ObjectNodeRequest(OpcObjectType type, OpcName name)
                : base(type, name) { }

            /// <summary>
            /// With no children passed, a call such as (type, name) binds to the constructor above,
            /// because C# prefers the form that needs no params expansion.
            /// </summary>
            public ObjectNodeRequest(OpcObjectType type, OpcName name, params OpcAddInstanceNode[] children)
                : base(type, name, children) { }

            /// <summary>
            /// Likewise, (type, name, nodeId) binds here rather than to the params form below.
            /// </summary>
            public ObjectNodeRequest(OpcObjectType type, OpcName name, OpcNodeId nodeId)
                : base(type, name, nodeId) { }

            public ObjectNodeRequest(OpcObjectType type, OpcName name, OpcNodeId nodeId, params OpcAddInstanceNode[] children)
                : base(type, name, nodeId, children) { }

            public ObjectNodeRequest(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
                : base(type, name, nodeId, parentNodeId) { }

            public ObjectNodeRequest(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, params OpcAddInstanceNode[] children)
                : base(type, name, nodeId, parentNodeId, children) { }

            /// <summary>
            /// The reference type can be given as an OpcReferenceType here or as a node id in the
            /// two overloads below, and both are passed on to the base as they are.
            /// </summary>
            public ObjectNodeRequest(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
                : base(type, name, nodeId, parentNodeId, referenceType) { }

            public ObjectNodeRequest(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, params OpcAddInstanceNode[] children)
                : base(type, name, nodeId, parentNodeId, referenceType, children) { }

            public ObjectNodeRequest(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
                : base(type, name, nodeId, parentNodeId, referenceTypeId) { }

            public ObjectNodeRequest(OpcObjectType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, params OpcAddInstanceNode[] children)
                : base(type, name, nodeId, parentNodeId, referenceTypeId, children) { }
        }
    }
}
