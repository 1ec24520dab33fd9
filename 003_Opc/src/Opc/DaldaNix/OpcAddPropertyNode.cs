/*
 * Describes property variable nodes to add, in an untyped form that holds an object value and a
 * generic form that holds a T value. Both forms fill in arguments through constructor chains. A
 * missing node id becomes OpcNodeId.Null, a missing parent becomes OpcObjectTypes.ObjectsFolder, a
 * missing reference becomes HasProperty, the variable type becomes Property, and a missing value
 * becomes null or default(T). The generic form also calls SetNodeId<T> with the value once the
 * base constructor returns. OpcAddPropertyNode<T> derives from OpcAddVariableNode directly, not
 * from the untyped class.
 */
using System.Diagnostics;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Add.PropertyNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public class OpcAddPropertyNode : OpcAddVariableNode
    {
        /// <summary>
        /// new OpcAddPropertyNode(name) goes to (name, Null), then (name, Null, ObjectsFolder),
        /// then (name, Null, ObjectsFolder, HasProperty). It then reaches the protected constructor
        /// with Property as the variable type and a null value.
        /// </summary>
        public OpcAddPropertyNode(OpcName name) :
            this(name, OpcNodeId.Null)
        {
        }

        /// <summary>
        /// An argument whose static type is OpcNodeId binds to the (OpcName, OpcNodeId) constructor
        /// instead of this one and becomes the node id, not the value.
        /// </summary>
        public OpcAddPropertyNode(OpcName name, object value) :
            this(name, OpcNodeId.Null, value)
        {
        }

        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId) :
            this(name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId, object value) :
            this(name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        {
        }

        /// <summary>
        /// A parent given without a reference gets HasProperty, where OpcAddObjectNode uses
        /// HasComponent.
        /// </summary>
        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId) :
            this(name, nodeId, parentNodeId, OpcReferenceType.HasProperty)
        {
        }

        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, object value) :
            this(name, nodeId, parentNodeId, OpcReferenceType.HasProperty, value)
        {
        }

        /// <summary>
        /// The null literal binds to the object value parameter, so these public constructors end
        /// at the terminal protected constructors with a null value.
        /// </summary>
        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType) :
            this(OpcVariableType.Property, name, nodeId, parentNodeId, referenceType, null)
        {
        }

        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, object value) :
            this(OpcVariableType.Property, name, nodeId, parentNodeId, referenceType, value)
        {
        }

        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId) :
            this(OpcVariableType.Property, name, nodeId, parentNodeId, referenceTypeId, null)
        {
        }

        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, object value) :
            this(OpcVariableType.Property, name, nodeId, parentNodeId, referenceTypeId, value)
        {
        }

        /// <summary>
        /// The protected chain lets derived classes choose a variable type other than Property
        /// while keeping the same node id, parent and reference defaults.
        /// </summary>
        protected OpcAddPropertyNode(OpcVariableType type, OpcName name) :
            this(type, name, OpcNodeId.Null)
        {
        }

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, object value) :
            this(type, name, OpcNodeId.Null, value)
        {
        }

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId) :
            this(type, name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, object value) :
            this(type, name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        {
        }

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId) :
            this(type, name, nodeId, parentNodeId, OpcReferenceType.HasProperty)
        {
        }

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, object value) :
            this(type, name, nodeId, parentNodeId, OpcReferenceType.HasProperty, value)
        {
        }

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType) :
            this(type, name, nodeId, parentNodeId, referenceType, null)
        {
        }

        /// <summary>
        /// The two terminal constructors pass everything unchanged to the OpcAddVariableNode base.
        /// One takes an OpcReferenceType, the other takes a reference type node id.
        /// </summary>
        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, object value) :
            base(type, name, nodeId, parentNodeId, referenceType, value)
        {
        }

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId) :
            this(type, name, nodeId, parentNodeId, referenceTypeId, null)
        {
        }

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, object value) :
            base(type, name, nodeId, parentNodeId, referenceTypeId, value)
        {
        }
    }

    /// <summary>
    /// Typed variant in which value parameters are T, so the value type is checked at compile time.
    /// Each terminal constructor also calls SetNodeId&lt;T&gt;.
    /// </summary>
    [DebuggerDisplay("Add.PropertyNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public class OpcAddPropertyNode<T> : OpcAddVariableNode
    {
        #region Constructors

        public OpcAddPropertyNode(OpcName name) :
            this(name, OpcNodeId.Null)
        {
        }

        public OpcAddPropertyNode(OpcName name, T value) :
            this(name, OpcNodeId.Null, value)
        {
        }

        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId) :
            this(name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId, T value) :
            this(name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        {
        }

        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId) :
            this(name, nodeId, parentNodeId, OpcReferenceType.HasProperty)
        {
        }

        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, T value) :
            this(name, nodeId, parentNodeId, OpcReferenceType.HasProperty, value)
        {
        }

        /// <summary>
        /// Omitting the value passes default(T) on as the value, for example 0 when T is int or
        /// null for a reference type.
        /// </summary>
        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType) :
            this(OpcVariableType.Property, name, nodeId, parentNodeId, referenceType, default(T))
        {
        }

        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, T value) :
            this(OpcVariableType.Property, name, nodeId, parentNodeId, referenceType, value)
        {
        }

        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId) :
            this(OpcVariableType.Property, name, nodeId, parentNodeId, referenceTypeId, default(T))
        {
        }

        public OpcAddPropertyNode(OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, T value) :
            this(OpcVariableType.Property, name, nodeId, parentNodeId, referenceTypeId, value)
        {
        }

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name) :
            this(type, name, OpcNodeId.Null)
        {
        }

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, T value) :
            this(type, name, OpcNodeId.Null, value)
        {
        }

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId) :
            this(type, name, nodeId, OpcObjectTypes.ObjectsFolder)
        {
        }

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, T value) :
            this(type, name, nodeId, OpcObjectTypes.ObjectsFolder, value)
        {
        }

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId) :
            this(type, name, nodeId, parentNodeId, OpcReferenceType.HasProperty)
        {
        }

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, T value) :
            this(type, name, nodeId, parentNodeId, OpcReferenceType.HasProperty, value)
        {
        }

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType) :
            this(type, name, nodeId, parentNodeId, referenceType, default(T))
        {
        }

        /// <summary>
        /// SetNodeId&lt;T&gt; runs after the base constructor returns. It also runs when value is
        /// default(T) because no value was supplied.
        /// </summary>
        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, T value) :
            base(type, name, nodeId, parentNodeId, referenceType, value) =>
            this.SetNodeId<T>(value);

        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId) :
            this(type, name, nodeId, parentNodeId, referenceTypeId, default(T))
        {
        }

        /// <summary>
        /// Same as the OpcReferenceType form, but the reference is given as a node id, and
        /// SetNodeId&lt;T&gt; is again called with the value.
        /// </summary>
        protected OpcAddPropertyNode(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, T value) :
            base(type, name, nodeId, parentNodeId, referenceTypeId, value) =>
            this.SetNodeId<T>(value);

        #endregion
    }
}
