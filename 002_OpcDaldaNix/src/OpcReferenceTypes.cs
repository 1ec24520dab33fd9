using Opc.Ua;

namespace Opc.DaldaNix {
    /// <summary>
    /// Provides identifiers that define the semantic meaning of references.
    /// </summary>
    public static class OpcReferenceTypes {
        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.Aggregates"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.Aggregates"/> reference type.</returns>
        public static readonly OpcNodeId Aggregates = ReferenceTypeIds.Aggregates;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.AlwaysGeneratesEvent"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.AlwaysGeneratesEvent"/> reference type.</returns>
        public static readonly OpcNodeId AlwaysGeneratesEvent = ReferenceTypeIds.AlwaysGeneratesEvent;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.FromState"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.FromState"/> reference type.</returns>
        public static readonly OpcNodeId FromState = ReferenceTypeIds.FromState;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.GeneratesEvent"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.GeneratesEvent"/> reference type.</returns>
        public static readonly OpcNodeId GeneratesEvent = ReferenceTypeIds.GeneratesEvent;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasCause"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasCause"/> reference type.</returns>
        public static readonly OpcNodeId HasCause = ReferenceTypeIds.HasCause;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasChild"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasChild"/> reference type.</returns>
        public static readonly OpcNodeId HasChild = ReferenceTypeIds.HasChild;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasComponent"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasComponent"/> reference type.</returns>
        public static readonly OpcNodeId HasComponent = ReferenceTypeIds.HasComponent;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasCondition"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasCondition"/> reference type.</returns>
        public static readonly OpcNodeId HasCondition = ReferenceTypeIds.HasCondition;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasDescription"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasDescription"/> reference type.</returns>
        public static readonly OpcNodeId HasDescription = ReferenceTypeIds.HasDescription;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasEffect"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasEffect"/> reference type.</returns>
        public static readonly OpcNodeId HasEffect = ReferenceTypeIds.HasEffect;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasEncoding"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasEncoding"/> reference type.</returns>
        public static readonly OpcNodeId HasEncoding = ReferenceTypeIds.HasEncoding;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasEventSource"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasEventSource"/> reference type.</returns>
        public static readonly OpcNodeId HasEventSource = ReferenceTypeIds.HasEventSource;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasFalseSubState"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasFalseSubState"/> reference type.</returns>
        public static readonly OpcNodeId HasFalseSubState = ReferenceTypeIds.HasFalseSubState;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasHistoricalConfiguration"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasHistoricalConfiguration"/> reference type.</returns>
        public static readonly OpcNodeId HasHistoricalConfiguration = ReferenceTypeIds.HasHistoricalConfiguration;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasModellingRule"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasModellingRule"/> reference type.</returns>
        public static readonly OpcNodeId HasModellingRule = ReferenceTypeIds.HasModellingRule;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasNotifier"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasNotifier"/> reference type.</returns>
        public static readonly OpcNodeId HasNotifier = ReferenceTypeIds.HasNotifier;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasOrderedComponent"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasOrderedComponent"/> reference type.</returns>
        public static readonly OpcNodeId HasOrderedComponent = ReferenceTypeIds.HasOrderedComponent;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasProperty"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasProperty"/> reference type.</returns>
        public static readonly OpcNodeId HasProperty = ReferenceTypeIds.HasProperty;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasSubStateMachine"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasSubStateMachine"/> reference type.</returns>
        public static readonly OpcNodeId HasSubStateMachine = ReferenceTypeIds.HasSubStateMachine;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasSubtype"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasSubtype"/> reference type.</returns>
        public static readonly OpcNodeId HasSubtype = ReferenceTypeIds.HasSubtype;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasTrueSubState"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasTrueSubState"/> reference type.</returns>
        public static readonly OpcNodeId HasTrueSubState = ReferenceTypeIds.HasTrueSubState;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HasTypeDefinition"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HasTypeDefinition"/> reference type.</returns>
        public static readonly OpcNodeId HasTypeDefinition = ReferenceTypeIds.HasTypeDefinition;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.HierarchicalReferences"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.HierarchicalReferences"/> reference type.</returns>
        public static readonly OpcNodeId HierarchicalReferences = ReferenceTypeIds.HierarchicalReferences;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.NonHierarchicalReferences"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.NonHierarchicalReferences"/> reference type.</returns>
        public static readonly OpcNodeId NonHierarchicalReferences = ReferenceTypeIds.NonHierarchicalReferences;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.Organizes"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.Organizes"/> reference type.</returns>
        public static readonly OpcNodeId Organizes = ReferenceTypeIds.Organizes;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.References"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.References"/> reference type.</returns>
        public static readonly OpcNodeId References = ReferenceTypeIds.References;

        /// <summary>
        /// Gets an identifier that defines the <see cref="OpcReferenceType.ToState"/> reference type.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId"/> that defines the <see cref="OpcReferenceType.ToState"/> reference type.</returns>
        public static readonly OpcNodeId ToState = ReferenceTypeIds.ToState;

        /// <summary>
        /// Gets the identifier that defines the specified built-in reference type.
        /// </summary>
        /// <param name="type">The built-in reference type that is to be identified.</param>
        /// <returns>The identifier that defines the specified built-in reference type.</returns>
        public static OpcNodeId GetNodeId(OpcReferenceType type) {
            // Maps each built-in enum value to its identifier field. Every case must match the
            // matching field, or GetReferenceType will not round-trip the value.
            switch (type) {
                case OpcReferenceType.Aggregates:
                    return Aggregates;
                case OpcReferenceType.AlwaysGeneratesEvent:
                    return AlwaysGeneratesEvent;
                case OpcReferenceType.FromState:
                    return FromState;
                case OpcReferenceType.GeneratesEvent:
                    return GeneratesEvent;
                case OpcReferenceType.HasCause:
                    return HasCause;
                case OpcReferenceType.HasChild:
                    return HasChild;
                case OpcReferenceType.HasComponent:
                    return HasComponent;
                case OpcReferenceType.HasCondition:
                    return HasCondition;
                case OpcReferenceType.HasDescription:
                    return HasDescription;
                case OpcReferenceType.HasEffect:
                    return HasEffect;
                case OpcReferenceType.HasEncoding:
                    return HasEncoding;
                case OpcReferenceType.HasEventSource:
                    return HasEventSource;
                case OpcReferenceType.HasFalseSubState:
                    return HasFalseSubState;
                case OpcReferenceType.HasHistoricalConfiguration:
                    return HasHistoricalConfiguration;
                case OpcReferenceType.HasModellingRule:
                    return HasModellingRule;
                case OpcReferenceType.HasNotifier:
                    return HasNotifier;
                case OpcReferenceType.HasOrderedComponent:
                    return HasOrderedComponent;
                case OpcReferenceType.HasProperty:
                    return HasProperty;
                case OpcReferenceType.HasSubStateMachine:
                    return HasSubStateMachine;
                case OpcReferenceType.HasSubtype:
                    return HasSubtype;
                case OpcReferenceType.HasTrueSubState:
                    return HasTrueSubState;
                case OpcReferenceType.HasTypeDefinition:
                    return HasTypeDefinition;
                case OpcReferenceType.HierarchicalReferences:
                    return HierarchicalReferences;
                case OpcReferenceType.NonHierarchicalReferences:
                    return NonHierarchicalReferences;
                case OpcReferenceType.Organizes:
                    return Organizes;
                case OpcReferenceType.References:
                    return References;
                case OpcReferenceType.ToState:
                    return ToState;
                // Values outside the listed members, for example an integer cast to the enum,
                // yield null instead of throwing.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets the built-in reference type that is identified by the specified identifier.
        /// </summary>
        /// <param name="nodeId">The ID that identifies the built-in reference type.</param>
        /// <returns>The built-in reference type that is identified by the specified ID, if any; otherwise <c>null</c>.</returns>
        public static OpcReferenceType? GetReferenceType(OpcNodeId nodeId) {
            // Null and empty IDs are rejected first, so the comparisons below never run against an
            // empty ID.
            if (OpcNodeId.IsNullOrEmpty(nodeId)) {
                return null;
            }

            // Each check is an exact ID match. A subtype of a built-in reference type does not
            // resolve to its base type and falls through to null.
            if (nodeId == Aggregates) {
                return OpcReferenceType.Aggregates;
            }

            if (nodeId == AlwaysGeneratesEvent) {
                return OpcReferenceType.AlwaysGeneratesEvent;
            }

            if (nodeId == FromState) {
                return OpcReferenceType.FromState;
            }

            if (nodeId == GeneratesEvent) {
                return OpcReferenceType.GeneratesEvent;
            }

            if (nodeId == HasCause) {
                return OpcReferenceType.HasCause;
            }

            // HasChild, HierarchicalReferences and References are matched only for their own IDs,
            // not for the reference types derived from them.
            if (nodeId == HasChild) {
                return OpcReferenceType.HasChild;
            }

            if (nodeId == HasComponent) {
                return OpcReferenceType.HasComponent;
            }

            if (nodeId == HasCondition) {
                return OpcReferenceType.HasCondition;
            }

            if (nodeId == HasDescription) {
                return OpcReferenceType.HasDescription;
            }

            if (nodeId == HasEffect) {
                return OpcReferenceType.HasEffect;
            }

            if (nodeId == HasEncoding) {
                return OpcReferenceType.HasEncoding;
            }

            if (nodeId == HasEventSource) {
                return OpcReferenceType.HasEventSource;
            }

            if (nodeId == HasFalseSubState) {
                return OpcReferenceType.HasFalseSubState;
            }

            if (nodeId == HasHistoricalConfiguration) {
                return OpcReferenceType.HasHistoricalConfiguration;
            }

            if (nodeId == HasModellingRule) {
                return OpcReferenceType.HasModellingRule;
            }

            if (nodeId == HasNotifier) {
                return OpcReferenceType.HasNotifier;
            }

            if (nodeId == HasOrderedComponent) {
                return OpcReferenceType.HasOrderedComponent;
            }

            if (nodeId == HasProperty) {
                return OpcReferenceType.HasProperty;
            }

            if (nodeId == HasSubStateMachine) {
                return OpcReferenceType.HasSubStateMachine;
            }

            if (nodeId == HasSubtype) {
                return OpcReferenceType.HasSubtype;
            }

            if (nodeId == HasTrueSubState) {
                return OpcReferenceType.HasTrueSubState;
            }

            if (nodeId == HasTypeDefinition) {
                return OpcReferenceType.HasTypeDefinition;
            }

            if (nodeId == HierarchicalReferences) {
                return OpcReferenceType.HierarchicalReferences;
            }

            if (nodeId == NonHierarchicalReferences) {
                return OpcReferenceType.NonHierarchicalReferences;
            }

            if (nodeId == Organizes) {
                return OpcReferenceType.Organizes;
            }

            if (nodeId == References) {
                return OpcReferenceType.References;
            }

            if (nodeId == ToState) {
                return OpcReferenceType.ToState;
            }

            // Any ID that matches no field, including custom reference types, ends here.
            // OpcReferenceDescription relies on this null to mark custom types.
            return null;
        }

        /// <summary>
        /// Gets the machine-readable name that is assigned to the specified built-in reference type.
        /// </summary>
        /// <param name="nodeId">The ID that identifies the built-in reference type.</param>
        /// <returns>The machine-readable name of the specified built-in reference type, if any; otherwise <c>null</c>.</returns>
        public static OpcName GetReferenceTypeName(OpcNodeId nodeId) {
            // Null or empty IDs give a null name instead of a lookup.
            if (OpcNodeId.IsNullOrEmpty(nodeId)) {
                return null;
            }

            // Each branch returns a name from the string table. The key used for a type here must
            // match the key in GetReferenceType(OpcName), or a name produced here cannot be mapped
            // back to its type.
            if (nodeId == Aggregates) {
                return (OpcName)StringTable.Lookup(414783037);
            }

            if (nodeId == AlwaysGeneratesEvent) {
                return (OpcName)StringTable.Lookup(414783010);
            }

            if (nodeId == FromState) {
                return (OpcName)StringTable.Lookup(415123717);
            }

            if (nodeId == GeneratesEvent) {
                return (OpcName)StringTable.Lookup(414782850);
            }

            if (nodeId == HasCause) {
                return (OpcName)StringTable.Lookup(414783945);
            }

            if (nodeId == HasChild) {
                return (OpcName)StringTable.Lookup(414782867);
            }

            if (nodeId == HasComponent) {
                return (OpcName)StringTable.Lookup(415235132);
            }

            if (nodeId == HasCondition) {
                return (OpcName)StringTable.Lookup(414783992);
            }

            if (nodeId == HasDescription) {
                return (OpcName)StringTable.Lookup(415235918);
            }

            if (nodeId == HasEffect) {
                return (OpcName)StringTable.Lookup(414783983);
            }

            if (nodeId == HasEncoding) {
                return (OpcName)StringTable.Lookup(415235928);
            }

            if (nodeId == HasEventSource) {
                return (OpcName)StringTable.Lookup(415236033);
            }

            if (nodeId == HasFalseSubState) {
                return (OpcName)StringTable.Lookup(414783903);
            }

            if (nodeId == HasHistoricalConfiguration) {
                return (OpcName)StringTable.Lookup(414783878);
            }

            if (nodeId == HasModellingRule) {
                return (OpcName)StringTable.Lookup(415236017);
            }

            if (nodeId == HasNotifier) {
                return (OpcName)StringTable.Lookup(415236074);
            }

            if (nodeId == HasOrderedComponent) {
                return (OpcName)StringTable.Lookup(414783911);
            }

            if (nodeId == HasProperty) {
                return (OpcName)StringTable.Lookup(415235107);
            }

            if (nodeId == HasSubStateMachine) {
                return (OpcName)StringTable.Lookup(414783821);
            }

            if (nodeId == HasSubtype) {
                return (OpcName)StringTable.Lookup(415235992);
            }

            if (nodeId == HasTrueSubState) {
                return (OpcName)StringTable.Lookup(414783850);
            }

            if (nodeId == HasTypeDefinition) {
                return (OpcName)StringTable.Lookup(415235977);
            }

            if (nodeId == HierarchicalReferences) {
                return (OpcName)StringTable.Lookup(414783772);
            }

            if (nodeId == NonHierarchicalReferences) {
                return (OpcName)StringTable.Lookup(414783801);
            }

            if (nodeId == Organizes) {
                return (OpcName)StringTable.Lookup(415236049);
            }

            if (nodeId == References) {
                return (OpcName)StringTable.Lookup(415095452);
            }

            if (nodeId == ToState) {
                return (OpcName)StringTable.Lookup(415123765);
            }

            // IDs that are not built in have no name here. Callers must handle null, because this
            // path never returns OpcName.Null.
            return null;
        }

        /// <summary>
        /// Gets the built-in reference type that is assigned to the specified machine-readable name.
        /// </summary>
        /// <param name="name">The machine-readable name of the reference type.</param>
        /// <returns>The built-in reference type that is assigned to the specified machine-readable name, if any; otherwise <c>null</c>.</returns>
        public static OpcReferenceType? GetReferenceType(OpcName name) {
            // Null or empty names are rejected before the inner qualified name is unwrapped.
            if (OpcName.IsNullOrEmpty(name)) {
                return null;
            }

            // The match works on the inner qualified name, so it depends on how QualifiedName
            // compares, not on OpcName equality.
            var identifier = ContainerUnwrapper.ContentOrDefault<QualifiedName>(name);

            // Checks follow the same order and keys as GetReferenceTypeName. A new built-in type
            // needs a matching branch in all four mapping members.
            if (identifier == (QualifiedName)StringTable.Lookup(414783037)) {
                return OpcReferenceType.Aggregates;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(414783010)) {
                return OpcReferenceType.AlwaysGeneratesEvent;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(415123717)) {
                return OpcReferenceType.FromState;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(414782850)) {
                return OpcReferenceType.GeneratesEvent;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(414783945)) {
                return OpcReferenceType.HasCause;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(414782867)) {
                return OpcReferenceType.HasChild;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(415235132)) {
                return OpcReferenceType.HasComponent;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(414783992)) {
                return OpcReferenceType.HasCondition;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(415235918)) {
                return OpcReferenceType.HasDescription;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(414783983)) {
                return OpcReferenceType.HasEffect;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(415235928)) {
                return OpcReferenceType.HasEncoding;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(415236033)) {
                return OpcReferenceType.HasEventSource;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(414783903)) {
                return OpcReferenceType.HasFalseSubState;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(414783878)) {
                return OpcReferenceType.HasHistoricalConfiguration;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(415236017)) {
                return OpcReferenceType.HasModellingRule;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(415236074)) {
                return OpcReferenceType.HasNotifier;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(414783911)) {
                return OpcReferenceType.HasOrderedComponent;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(415235107)) {
                return OpcReferenceType.HasProperty;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(414783821)) {
                return OpcReferenceType.HasSubStateMachine;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(415235992)) {
                return OpcReferenceType.HasSubtype;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(414783850)) {
                return OpcReferenceType.HasTrueSubState;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(415235977)) {
                return OpcReferenceType.HasTypeDefinition;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(414783772)) {
                return OpcReferenceType.HierarchicalReferences;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(414783801)) {
                return OpcReferenceType.NonHierarchicalReferences;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(415236049)) {
                return OpcReferenceType.Organizes;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(415095452)) {
                return OpcReferenceType.References;
            }

            if (identifier == (QualifiedName)StringTable.Lookup(415123765)) {
                return OpcReferenceType.ToState;
            }

            // Names that match no built-in entry give null, just as unknown IDs do.
            return null;
        }
    }
}
