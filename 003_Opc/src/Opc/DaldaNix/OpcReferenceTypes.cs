using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Contains the reference type names and node ids that are predefined -
    ///   or standardized - by OPC UA.
    /// </summary>
    public static class OpcReferenceTypes
    {
        /// <summary>
        ///   A standard reference that indicates that the target node represents
        ///   all or part of the source node.
        /// </summary>
        public static readonly OpcNodeId Aggregates = ReferenceTypeIds.Aggregates;

        /// <summary>
        ///   A standard reference that identifies that an event condition always
        ///   generates an event when the condition evaluates to <c>true</c>.
        /// </summary>
        public static readonly OpcNodeId AlwaysGeneratesEvent = ReferenceTypeIds.AlwaysGeneratesEvent;

        /// <summary>
        ///   A standard reference that identifies the previous state
        ///   (<see cref="OpcStateMachineType" />) of the current state.
        /// </summary>
        public static readonly OpcNodeId FromState = ReferenceTypeIds.FromState;

        /// <summary>
        ///   A standard reference subtype that identifies an event hierarchy.
        /// </summary>
        public static readonly OpcNodeId GeneratesEvent = ReferenceTypeIds.GeneratesEvent;

        /// <summary>
        ///   A standard reference that identifies the target node as a
        ///   cause of the source node.
        /// </summary>
        public static readonly OpcNodeId HasCause = ReferenceTypeIds.HasCause;

        /// <summary>
        ///   A standard reference that identifies the target node as
        ///   a child of the source node.
        /// </summary>
        public static readonly OpcNodeId HasChild = ReferenceTypeIds.HasChild;

        /// <summary>
        ///   A standard reference that identifies the target node as a
        ///   component of the source node.
        /// </summary>
        public static readonly OpcNodeId HasComponent = ReferenceTypeIds.HasComponent;

        /// <summary>
        ///   A standard reference that identifies the target node as a condition.
        /// </summary>
        public static readonly OpcNodeId HasCondition = ReferenceTypeIds.HasCondition;

        /// <summary>
        ///   A standard reference that identifies the target node as a description
        ///   of the source node.
        /// </summary>
        public static readonly OpcNodeId HasDescription = ReferenceTypeIds.HasDescription;

        /// <summary>
        ///   A standard reference that identifies the target node as an effect
        ///   of the source node.
        /// </summary>
        public static readonly OpcNodeId HasEffect = ReferenceTypeIds.HasEffect;

        /// <summary>
        ///   A standard reference that identifies the target node as an encoding
        ///   for the source node.
        /// </summary>
        public static readonly OpcNodeId HasEncoding = ReferenceTypeIds.HasEncoding;

        /// <summary>
        ///   A standard reference that identifies the target node as an object
        ///   that is the source node of events.
        /// </summary>
        public static readonly OpcNodeId HasEventSource = ReferenceTypeIds.HasEventSource;

        /// <summary>
        ///   A standard reference that identifies the target node as the sub state
        ///   of the source node for the <c>false</c> case.
        /// </summary>
        public static readonly OpcNodeId HasFalseSubState = ReferenceTypeIds.HasFalseSubState;

        /// <summary>
        ///   A standard reference that identifies the the target node as a
        ///   historical configuration for the source node.
        /// </summary>
        public static readonly OpcNodeId HasHistoricalConfiguration = ReferenceTypeIds.HasHistoricalConfiguration;

        /// <summary>
        ///   A standard reference that identifies the target node as
        ///   to how it is modeled or represented.
        /// </summary>
        public static readonly OpcNodeId HasModellingRule = ReferenceTypeIds.HasModellingRule;

        /// <summary>
        ///   A standard reference that identifies the target node as a notifier
        ///   of the source node.
        /// </summary>
        public static readonly OpcNodeId HasNotifier = ReferenceTypeIds.HasNotifier;

        /// <summary>
        ///   A standard reference that identifies the target node as an ordered
        ///   component of the source node.
        /// </summary>
        public static readonly OpcNodeId HasOrderedComponent = ReferenceTypeIds.HasOrderedComponent;

        /// <summary>
        ///   A standard reference that identifies the target node as a property
        ///   of the source node.
        /// </summary>
        public static readonly OpcNodeId HasProperty = ReferenceTypeIds.HasProperty;

        /// <summary>
        ///   A standard reference that identifies the target node as a state
        ///   machine subordinate to another state machine.
        /// </summary>
        public static readonly OpcNodeId HasSubStateMachine = ReferenceTypeIds.HasSubStateMachine;

        /// <summary>
        ///   A standard reference that identifies the target node as a subtype
        ///   of the source node.
        /// </summary>
        public static readonly OpcNodeId HasSubtype = ReferenceTypeIds.HasSubtype;

        /// <summary>
        ///   A standard reference that identifies the target node as the sub state
        ///   of the source node for the <c>true</c> case.
        /// </summary>
        public static readonly OpcNodeId HasTrueSubState = ReferenceTypeIds.HasTrueSubState;

        /// <summary>
        ///   Indicates that this node inherits the semantic of the target node;
        ///   this node extends the semantic of the target node.
        /// </summary>
        public static readonly OpcNodeId HasTypeDefinition = ReferenceTypeIds.HasTypeDefinition;

        /// <summary>
        ///   A catch-all for any hierarchical references like Organizes, Aggregates, HasHistoricalConfiguration, etc.
        /// </summary>
        public static readonly OpcNodeId HierarchicalReferences = ReferenceTypeIds.HierarchicalReferences;

        /// <summary>
        ///   A catch-all for any non-hierarchical references.
        /// </summary>
        public static readonly OpcNodeId NonHierarchicalReferences = ReferenceTypeIds.NonHierarchicalReferences;

        /// <summary>
        ///   A standard reference that indicates that the target node represents
        ///   an object that organizes other objects.
        /// </summary>
        public static readonly OpcNodeId Organizes = ReferenceTypeIds.Organizes;

        /// <summary>
        ///   References have built-in semantics:
        ///   
        ///   The set of built-in reference kinds is fixed and every 
        ///   conforming OPC UA server must recognize all of them.
        ///   Although all built-in reference kinds need to be known 
        ///   by an OPC UA server, some of them may not be used, 
        ///   for example, HasChild, as no hierarchy is present,
        ///   and others may be used in a lot of places, for example, 
        ///   Organizes and HasTypeDefinition both are widely used within
        ///   the address space.
        /// </summary>
        public static readonly OpcNodeId References = ReferenceTypeIds.References;

        /// <summary>
        ///   A standard reference that identifies the next state
        ///   (<see cref="OpcStateMachineType" />) of the current state.
        /// </summary>
        public static readonly OpcNodeId ToState = ReferenceTypeIds.ToState;


        /// <summary>
        ///   Gets an <see cref="OpcNodeId"/> by it's well-known name; or
        ///   <c>null</c> if the reference type isn't registered.
        /// </summary>
        /// <param name="type">One of the <see cref="OpcReferenceType"/> values.</param>
        /// <returns>An <see cref="OpcNodeId"/> indentifying the reference type.</returns>
        public static OpcNodeId GetNodeId(OpcReferenceType type)
        {
            //  Check the common OPC reference types
            if (type == OpcReferenceType.Aggregates)
            {
                return Aggregates;
            }

            if (type == OpcReferenceType.AlwaysGeneratesEvent)
            {
                return AlwaysGeneratesEvent;
            }

            if (type == OpcReferenceType.FromState)
            {
                return FromState;
            }

            if (type == OpcReferenceType.GeneratesEvent)
            {
                return GeneratesEvent;
            }

            if (type == OpcReferenceType.HasCause)
            {
                return HasCause;
            }

            if (type == OpcReferenceType.HasChild)
            {
                return HasChild;
            }

            if (type == OpcReferenceType.HasComponent)
            {
                return HasComponent;
            }

            if (type == OpcReferenceType.HasCondition)
            {
                return HasCondition;
            }

            if (type == OpcReferenceType.HasDescription)
            {
                return HasDescription;
            }

            if (type == OpcReferenceType.HasEffect)
            {
                return HasEffect;
            }

            if (type == OpcReferenceType.HasEncoding)
            {
                return HasEncoding;
            }

            if (type == OpcReferenceType.HasEventSource)
            {
                return HasEventSource;
            }

            if (type == OpcReferenceType.HasFalseSubState)
            {
                return HasFalseSubState;
            }

            if (type == OpcReferenceType.HasHistoricalConfiguration)
            {
                return HasHistoricalConfiguration;
            }

            if (type == OpcReferenceType.HasModellingRule)
            {
                return HasModellingRule;
            }

            if (type == OpcReferenceType.HasNotifier)
            {
                return HasNotifier;
            }

            if (type == OpcReferenceType.HasOrderedComponent)
            {
                return HasOrderedComponent;
            }

            if (type == OpcReferenceType.HasProperty)
            {
                return HasProperty;
            }

            if (type == OpcReferenceType.HasSubStateMachine)
            {
                return HasSubStateMachine;
            }

            if (type == OpcReferenceType.HasSubtype)
            {
                return HasSubtype;
            }

            if (type == OpcReferenceType.HasTrueSubState)
            {
                return HasTrueSubState;
            }

            if (type == OpcReferenceType.HasTypeDefinition)
            {
                return HasTypeDefinition;
            }

            if (type == OpcReferenceType.HierarchicalReferences)
            {
                return HierarchicalReferences;
            }

            if (type == OpcReferenceType.NonHierarchicalReferences)
            {
                return NonHierarchicalReferences;
            }

            if (type == OpcReferenceType.Organizes)
            {
                return Organizes;
            }

            if (type == OpcReferenceType.References)
            {
                return References;
            }

            if (type == OpcReferenceType.ToState)
            {
                return ToState;
            }

            // Reached for any enum value without a branch, including values cast from integers
            // outside the defined members.
            return null;
        }

        /// <summary>
        ///   Gets the <see cref="OpcReferenceType"/> that represents the 
        ///   OPC reference type based on their <see cref="OpcNodeId"/>.  
        /// </summary>
        /// <param name="nodeId">
        ///   The <see cref="OpcNodeId"/> of the reference type, as provided by the
        ///   <see cref="OpcReferenceDescription.ReferenceTypeId"/> property.
        /// </param>
        /// <returns>
        ///   An <see cref="OpcReferenceType"/> value; or
        ///   <c>null</c> if the node id doesn't match a <see cref="OpcReferenceType" />.
        /// </returns>
        public static OpcReferenceType? GetReferenceType(OpcNodeId nodeId)
        {
            // A null or empty id returns null before any comparison, so it can never match a field
            // that might also be empty.
            if (OpcNodeId.IsNullOrEmpty(nodeId))
            {
                return null;
            }

            // These checks compare against the static fields, so this method, GetNodeId and
            // GetReferenceTypeName must list the same 26 types. Any type added to one must be
            // added to the other two, or the round trip breaks.
            if (nodeId == Aggregates)
            {
                return OpcReferenceType.Aggregates;
            }

            if (nodeId == AlwaysGeneratesEvent)
            {
                return OpcReferenceType.AlwaysGeneratesEvent;
            }

            if (nodeId == FromState)
            {
                return OpcReferenceType.FromState;
            }

            if (nodeId == GeneratesEvent)
            {
                return OpcReferenceType.GeneratesEvent;
            }

            if (nodeId == HasCause)
            {
                return OpcReferenceType.HasCause;
            }

            if (nodeId == HasChild)
            {
                return OpcReferenceType.HasChild;
            }

            if (nodeId == HasComponent)
            {
                return OpcReferenceType.HasComponent;
            }

            if (nodeId == HasCondition)
            {
                return OpcReferenceType.HasCondition;
            }

            if (nodeId == HasDescription)
            {
                return OpcReferenceType.HasDescription;
            }

            if (nodeId == HasEffect)
            {
                return OpcReferenceType.HasEffect;
            }

            if (nodeId == HasEncoding)
            {
                return OpcReferenceType.HasEncoding;
            }

            if (nodeId == HasEventSource)
            {
                return OpcReferenceType.HasEventSource;
            }

            if (nodeId == HasFalseSubState)
            {
                return OpcReferenceType.HasFalseSubState;
            }

            if (nodeId == HasHistoricalConfiguration)
            {
                return OpcReferenceType.HasHistoricalConfiguration;
            }

            if (nodeId == HasModellingRule)
            {
                return OpcReferenceType.HasModellingRule;
            }

            if (nodeId == HasNotifier)
            {
                return OpcReferenceType.HasNotifier;
            }

            if (nodeId == HasOrderedComponent)
            {
                return OpcReferenceType.HasOrderedComponent;
            }

            if (nodeId == HasProperty)
            {
                return OpcReferenceType.HasProperty;
            }

            if (nodeId == HasSubStateMachine)
            {
                return OpcReferenceType.HasSubStateMachine;
            }

            if (nodeId == HasSubtype)
            {
                return OpcReferenceType.HasSubtype;
            }

            if (nodeId == HasTrueSubState)
            {
                return OpcReferenceType.HasTrueSubState;
            }

            if (nodeId == HasTypeDefinition)
            {
                return OpcReferenceType.HasTypeDefinition;
            }

            if (nodeId == HierarchicalReferences)
            {
                return OpcReferenceType.HierarchicalReferences;
            }

            if (nodeId == NonHierarchicalReferences)
            {
                return OpcReferenceType.NonHierarchicalReferences;
            }

            if (nodeId == Organizes)
            {
                return OpcReferenceType.Organizes;
            }

            if (nodeId == References)
            {
                return OpcReferenceType.References;
            }

            if (nodeId == ToState)
            {
                return OpcReferenceType.ToState;
            }

            return null;
        }

        /// <summary>
        ///   Gets the <see cref="OpcReferenceType"/> that represents the 
        ///   OPC reference type of <see cref="OpcReferenceDescription" /> based on its
        ///   <see cref="OpcReferenceDescription.Name"/>.
        /// </summary>
        /// <param name="name">
        ///   The name of the <see cref="OpcReferenceDescription.Name" />
        ///   of <see cref="OpcReferenceDescription" />.
        /// </param>
        /// <returns>
        ///   An <see cref="OpcReferenceType"/> value; or
        ///   <c>null</c> if the name doesn't match any <see cref="OpcReferenceType" />.
        /// </returns>
        public static OpcReferenceType? GetReferenceType(OpcName name)
        {
            // A null or empty name returns null before any QualifiedName comparison is attempted.
            if (OpcName.IsNullOrEmpty(name))
            {
                return null;
            }

            // Each literal is cast to a QualifiedName, and the names must equal these strings for
            // a match. A BrowseName carrying a different namespace index or different casing falls
            // through to null, depending on QualifiedName equality.
            QualifiedName content = ContainerExtensions.GetContent<QualifiedName>(name);

            // These strings must match the names returned by GetReferenceTypeName, so that a name
            // produced there maps back here to the same type.
            if (content == (QualifiedName)"Aggregates")
            {
                return OpcReferenceType.Aggregates;
            }

            if (content == (QualifiedName)"AlwaysGeneratesEvent")
            {
                return OpcReferenceType.AlwaysGeneratesEvent;
            }

            if (content == (QualifiedName)"FromState")
            {
                return OpcReferenceType.FromState;
            }

            if (content == (QualifiedName)"GeneratesEvent")
            {
                return OpcReferenceType.GeneratesEvent;
            }

            if (content == (QualifiedName)"HasCause")
            {
                return OpcReferenceType.HasCause;
            }

            if (content == (QualifiedName)"HasChild")
            {
                return OpcReferenceType.HasChild;
            }

            if (content == (QualifiedName)"HasComponent")
            {
                return OpcReferenceType.HasComponent;
            }

            if (content == (QualifiedName)"HasCondition")
            {
                return OpcReferenceType.HasCondition;
            }

            if (content == (QualifiedName)"HasDescription")
            {
                return OpcReferenceType.HasDescription;
            }

            if (content == (QualifiedName)"HasEffect")
            {
                return OpcReferenceType.HasEffect;
            }

            if (content == (QualifiedName)"HasEncoding")
            {
                return OpcReferenceType.HasEncoding;
            }

            if (content == (QualifiedName)"HasEventSource")
            {
                return OpcReferenceType.HasEventSource;
            }

            if (content == (QualifiedName)"HasFalseSubState")
            {
                return OpcReferenceType.HasFalseSubState;
            }

            if (content == (QualifiedName)"HasHistoricalConfiguration")
            {
                return OpcReferenceType.HasHistoricalConfiguration;
            }

            if (content == (QualifiedName)"HasModellingRule")
            {
                return OpcReferenceType.HasModellingRule;
            }

            if (content == (QualifiedName)"HasNotifier")
            {
                return OpcReferenceType.HasNotifier;
            }

            if (content == (QualifiedName)"HasOrderedComponent")
            {
                return OpcReferenceType.HasOrderedComponent;
            }

            if (content == (QualifiedName)"HasProperty")
            {
                return OpcReferenceType.HasProperty;
            }

            if (content == (QualifiedName)"HasSubStateMachine")
            {
                return OpcReferenceType.HasSubStateMachine;
            }

            if (content == (QualifiedName)"HasSubtype")
            {
                return OpcReferenceType.HasSubtype;
            }

            if (content == (QualifiedName)"HasTrueSubState")
            {
                return OpcReferenceType.HasTrueSubState;
            }

            if (content == (QualifiedName)"HasTypeDefinition")
            {
                return OpcReferenceType.HasTypeDefinition;
            }

            if (content == (QualifiedName)"HierarchicalReferences")
            {
                return OpcReferenceType.HierarchicalReferences;
            }

            if (content == (QualifiedName)"NonHierarchicalReferences")
            {
                return OpcReferenceType.NonHierarchicalReferences;
            }

            if (content == (QualifiedName)"Organizes")
            {
                return OpcReferenceType.Organizes;
            }

            if (content == (QualifiedName)"References")
            {
                return OpcReferenceType.References;
            }

            if (content == (QualifiedName)"ToState")
            {
                return OpcReferenceType.ToState;
            }

            return null;
        }

        /// <summary>
        ///   Gets a well-known <see cref="OpcName"/> for an 
        ///   <see cref="OpcReferenceType"/> by its <see cref="OpcNodeId"/>.
        /// </summary>
        /// <param name="nodeId">The node id of the <see cref="OpcReferenceType" />.</param>
        /// <returns>An <see cref="OpcName"/> for the reference type; or 
        /// <c>null</c> if the reference type isn't registered.</returns>
        public static OpcName GetReferenceTypeName(OpcNodeId nodeId)
        {
            // A null or empty id yields null, the same as an id that is not a standard type.
            if (OpcNodeId.IsNullOrEmpty(nodeId))
            {
                return null;
            }

            if (nodeId == Aggregates)
            {
                // The string is converted to OpcName implicitly. These literals must stay
                // identical to the ones GetReferenceType(OpcName) compares against.
                return "Aggregates";
            }

            if (nodeId == AlwaysGeneratesEvent)
            {
                return "AlwaysGeneratesEvent";
            }

            if (nodeId == FromState)
            {
                return "FromState";
            }

            if (nodeId == GeneratesEvent)
            {
                return "GeneratesEvent";
            }

            if (nodeId == HasCause)
            {
                return "HasCause";
            }

            if (nodeId == HasChild)
            {
                return "HasChild";
            }

            if (nodeId == HasComponent)
            {
                return "HasComponent";
            }

            if (nodeId == HasCondition)
            {
                return "HasCondition";
            }

            if (nodeId == HasDescription)
            {
                return "HasDescription";
            }

            if (nodeId == HasEffect)
            {
                return "HasEffect";
            }

            if (nodeId == HasEncoding)
            {
                return "HasEncoding";
            }

            if (nodeId == HasEventSource)
            {
                return "HasEventSource";
            }

            if (nodeId == HasFalseSubState)
            {
                return "HasFalseSubState";
            }

            if (nodeId == HasHistoricalConfiguration)
            {
                return "HasHistoricalConfiguration";
            }

            if (nodeId == HasModellingRule)
            {
                return "HasModellingRule";
            }

            if (nodeId == HasNotifier)
            {
                return "HasNotifier";
            }

            if (nodeId == HasOrderedComponent)
            {
                return "HasOrderedComponent";
            }

            if (nodeId == HasProperty)
            {
                return "HasProperty";
            }

            if (nodeId == HasSubStateMachine)
            {
                return "HasSubStateMachine";
            }

            if (nodeId == HasSubtype)
            {
                return "HasSubtype";
            }

            if (nodeId == HasTrueSubState)
            {
                return "HasTrueSubState";
            }

            if (nodeId == HasTypeDefinition)
            {
                return "HasTypeDefinition";
            }

            if (nodeId == HierarchicalReferences)
            {
                return "HierarchicalReferences";
            }

            if (nodeId == NonHierarchicalReferences)
            {
                return "NonHierarchicalReferences";
            }

            if (nodeId == Organizes)
            {
                return "Organizes";
            }

            if (nodeId == References)
            {
                return "References";
            }

            if (nodeId == ToState)
            {
                return "ToState";
            }

            return null;
        }
    }
}
