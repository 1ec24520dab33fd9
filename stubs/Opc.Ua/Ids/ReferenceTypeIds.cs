// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification (NodeIds of namespace 0).
namespace Opc.Ua
{
    /// <summary>The ids of the standard ReferenceType nodes.</summary>
    public static partial class ReferenceTypeIds
    {
        public static readonly NodeId References = new NodeId(31u);
        public static readonly NodeId NonHierarchicalReferences = new NodeId(32u);
        public static readonly NodeId HierarchicalReferences = new NodeId(33u);
        public static readonly NodeId HasChild = new NodeId(34u);
        public static readonly NodeId Organizes = new NodeId(35u);
        public static readonly NodeId HasEventSource = new NodeId(36u);
        public static readonly NodeId HasModellingRule = new NodeId(37u);
        public static readonly NodeId HasEncoding = new NodeId(38u);
        public static readonly NodeId HasDescription = new NodeId(39u);
        public static readonly NodeId HasTypeDefinition = new NodeId(40u);
        public static readonly NodeId GeneratesEvent = new NodeId(41u);
        public static readonly NodeId Aggregates = new NodeId(44u);
        public static readonly NodeId HasSubtype = new NodeId(45u);
        public static readonly NodeId HasProperty = new NodeId(46u);
        public static readonly NodeId HasComponent = new NodeId(47u);
        public static readonly NodeId HasNotifier = new NodeId(48u);
        public static readonly NodeId HasOrderedComponent = new NodeId(49u);
        public static readonly NodeId FromState = new NodeId(51u);
        public static readonly NodeId ToState = new NodeId(52u);
        public static readonly NodeId HasCause = new NodeId(53u);
        public static readonly NodeId HasEffect = new NodeId(54u);
        public static readonly NodeId HasHistoricalConfiguration = new NodeId(56u);
        public static readonly NodeId HasSubStateMachine = new NodeId(117u);
        public static readonly NodeId AlwaysGeneratesEvent = new NodeId(3065u);
        public static readonly NodeId HasTrueSubState = new NodeId(9004u);
        public static readonly NodeId HasFalseSubState = new NodeId(9005u);
        public static readonly NodeId HasCondition = new NodeId(9006u);
    }
}
