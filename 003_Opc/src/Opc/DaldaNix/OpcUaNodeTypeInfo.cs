/*
 * Wraps an OPC UA type state from the stack as a type in the library's type system. Questions
 * about the type, such as category, abstractness, write masks and documentation, are answered
 * straight from the wrapped state. The base type is resolved lazily on first access and cached.
 * GetMembersCore starts from the inherited members the base class supplies, then adds the type's
 * direct children and the targets of its forward hierarchical references. GetMemberCore turns each
 * of these into a property, object or method descriptor, and a local member replaces an inherited
 * one of the same name. The memberRetrieval delegate passed to the constructor turns reference
 * targets into instance states.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal class OpcUaNodeTypeInfo
        : OpcNodeTypeInfo, IOpcContainer<BaseTypeState>
    {
        #region Private Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly BaseTypeState content;

        /// <summary>
        /// Resolves the target id of a forward hierarchical reference to an instance state; when it
        /// returns null, GetMembersCore skips that reference.
        /// </summary>
        private readonly Func<ExpandedNodeId, BaseInstanceState> memberRetrieval;
        /// <summary>
        /// Holds the cached result of BaseType. Null means both "not yet resolved" and "not found",
        /// so an unresolvable base type is searched for again on every access.
        /// </summary>
        private OpcNodeTypeInfo baseType;

        #endregion

        #region Constructors

        /// <summary>
        /// Both content and memberRetrieval go through the validation assertion before they are
        /// stored; the id and name are handled by the base constructor.
        /// </summary>
        public OpcUaNodeTypeInfo(
            BaseTypeState content,
            Func<ExpandedNodeId, BaseInstanceState> memberRetrieval,
            OpcNodeTypeSystem typeSystem,
            OpcNodeId typeId,
            OpcName name)
            : base(typeSystem, typeId, name)
        {
            OpcValidation.Current.Assert(content, nameof(content));
            OpcValidation.Current.Assert(memberRetrieval, nameof(memberRetrieval));

            this.content = content;
            this.memberRetrieval = memberRetrieval;
        }

        #endregion

        #region Public Properties

        public override OpcNodeTypeInfo BaseType
        {
            get
            {
                if (baseType == null)
                {
                    // The lookups run in a fixed order: the declared SuperTypeId first, then an
                    // inverse HasSubtype reference, then a generic object or variable base state;
                    // each later step runs only if the earlier ones left baseType null.
                    var superTypeId = content.SuperTypeId;
                    if (superTypeId != null)
                    {
                        baseType = TypeSystem.GetType(superTypeId);
                    }

                    if (baseType == null)
                    {
                        var references = new List<IReference>();

                        // References are gathered with the content of an empty context here, not
                        // with the type system's own context that GetMembersCore uses.
                        content.GetReferences(OpcContext.Empty.GetContent(), references);

                        foreach (var reference in references)
                        {
                            // An inverse HasSubtype reference points from this subtype up to its
                            // supertype; the first one found is used and the rest are ignored.
                            if (reference.IsInverse
                                && reference.ReferenceTypeId == ReferenceTypeIds.HasSubtype)
                            {
                                baseType = TypeSystem.GetType(reference.TargetId);
                                break;
                            }
                        }

                        // Alternatively, get the node for the superclass of the base node class.
                        // Note that this may differ from the superclass of the node itself.
                        if (baseType == null && IsObject)
                        {
                            baseType = TypeSystem.GetType(typeof(BaseObjectState));
                        }
                        else if (baseType == null && IsVariable)
                        {
                            baseType = TypeSystem.GetType(typeof(BaseVariableState));
                        }
                    }
                }

                // To avoid an unlikely infinite loop, return null
                // if the base type refers to itself.
                return baseType == this ? null : baseType;
            }
        }

        /// <summary>
        /// Only object types and variable types are told apart; any other wrapped type state
        /// reports Unspecified.
        /// </summary>
        public override OpcNodeCategory Category
        {
            get
            {
                if (IsObject)
                {
                    return OpcNodeCategory.ObjectType;
                }
                if (IsVariable)
                {
                    return OpcNodeCategory.VariableType;
                }
                return OpcNodeCategory.Unspecified;
            }
        }

        #endregion

        #region IOpcContainer<BaseTypeState> Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        BaseTypeState IOpcContainer<BaseTypeState>.Content
        {
            get { return content; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content
        {
            get { return content; }
        }

        #endregion

        #region OpcNodeTypeInfo Properties

        public override string Documentation
        {
            get { return content.Description?.Text; }
        }

        public override bool IsAbstract
        {
            get { return content.IsAbstract; }
        }

        public override bool IsObject
        {
            get { return content is BaseObjectTypeState; }
        }

        public override bool IsSystemType
        {
            get { return true; }
        }

        public override bool IsVariable
        {
            get { return content is BaseVariableTypeState; }
        }

        public override string SymbolicName
        {
            get { return content.SymbolicName; }
        }

        public override OpcAttributeWriteAccess UserWriteAccess
        {
            // The raw mask bits from the stack are cast to OpcAttributeWriteAccess unchanged, with
            // no mapping in between; WriteAccess below works the same way.
            get { return (OpcAttributeWriteAccess)content.UserWriteMask; }
        }

        public override OpcAttributeWriteAccess WriteAccess
        {
            get { return (OpcAttributeWriteAccess)content.WriteMask; }
        }

        internal override bool IsPublished
        {
            get { return true; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Builds one member descriptor for a child instance. The member type comes from the
        /// child's TypeDefinitionId, resolved through the type system or, when unknown there,
        /// created as an unknown type. The concrete state class then picks the descriptor kind.
        /// Reflected and declaring type are both this type.
        /// </summary>
        protected virtual OpcNodeMemberInfo GetMemberCore(BaseInstanceState member)
        {
            var typeSystem = this.TypeSystem;
            var reflectedType = this;
            var declaringType = reflectedType;
            OpcNodeTypeInfo memberType = null;

            // When the child has no TypeDefinitionId, memberType stays null; only the method
            // branch below substitutes a type for it.
            var memberTypeId = member.TypeDefinitionId;
            if (memberTypeId != null)
            {
                memberType = typeSystem.GetType(memberTypeId);
                if (memberType == null)
                {
                    memberType = OpcNodeTypeInfo.CreateUnknown(typeSystem, memberTypeId);
                }
            }

            // The member is a property.
            if (member is PropertyState property)
            {
                // This branch must come before the BaseVariableState one, because PropertyState
                // derives from BaseVariableState. Both branches build a property descriptor whose
                // value type comes from the data type, or OpcDataTypeInfo.Empty when the data type
                // is not known.
                var memberBrowseName = member.BrowseName;
                var memberValueType = OpcData.GetTypeInfo(property.DataType)
                                        ?? OpcDataTypeInfo.Empty;

                return new OpcUaNodePropertyInfo(member,
                                                 reflectedType,
                                                 declaringType,
                                                 memberType,
                                                 memberValueType,
                    (OpcName)memberBrowseName);
            }

            // The member is a variable.
            if (member is BaseVariableState variable)
            {
                // Plain variables get the same property descriptor as properties; only the source
                // of the DataType differs.
                var memberBrowseName = member.BrowseName;
                var memberValueType = OpcData.GetTypeInfo(variable.DataType)
                                        ?? OpcDataTypeInfo.Empty;

                return new OpcUaNodePropertyInfo(member,
                                                 reflectedType,
                                                 declaringType,
                                                 memberType,
                                                 memberValueType,
                    (OpcName)memberBrowseName);
            }

            // The member is an object.
            if (member is BaseObjectState)
            {
                var memberBrowseName = member.BrowseName;

                return new OpcUaNodeObjectInfo(member,
                                               reflectedType,
                                               declaringType,
                                               memberType,
                    (OpcName)memberBrowseName);
            }

            // The member is a method.
            if (member is MethodState)
            {
                var memberBrowseName = member.BrowseName;

                if (memberType == null)
                {
                    // A method without a type definition gets a generic method type, so method
                    // descriptors never carry a null member type.
                    memberType = OpcNodeTypeInfo.CreateMethod(typeSystem);
                }

                return new OpcUaNodeMethodInfo(member,
                                               reflectedType,
                                               declaringType,
                                               memberType,
                    (OpcName)memberBrowseName);
            }

            // Instance states that are none of property, variable, object or method produce no
            // descriptor.
            return null;
        }

        /// <summary>
        /// Inherited members are keyed by name. Every local member, whether a direct child or a
        /// hierarchical reference target, removes its namesake from that set and is stored in
        /// childDictionary; a later local member with the same name overwrites an earlier one.
        /// Example: the base class yields A and B, and this type declares B and C. The result is A,
        /// then the local B and C.
        /// </summary>
        protected override IEnumerable<OpcNodeMemberInfo> GetMembersCore()
        {
            // ToDictionary throws if two inherited members share a name, so inherited names must
            // be unique.
            var memberDictionary = base.GetMembersCore().ToDictionary(member => member.Name);
            // The type system's context is cast to ISystemContext because its TypeTable is needed
            // to classify reference types below.
            var context = (ISystemContext)TypeSystem.Context.GetContent();

            // Load direct children.
            var childDictionary = new Dictionary<OpcName, OpcNodeMemberInfo>();

            foreach (var node in content.GetChildren())
            {
                // Child nodes that are not instance states are skipped without a descriptor.
                if (!(node is BaseInstanceState child))
                {
                    continue;
                }

                var member = GetMemberCore(child);

                if (memberDictionary.ContainsKey(member.Name))
                {
                    // Remove the inherited member.
                    memberDictionary.Remove(member.Name);
                }

                // Always add the member!
                childDictionary[member.Name] = member;
            }

            // Load the targets of hierarchical references.
            var references = new List<IReference>();
            this.content.GetReferences(context, references);
            for (int ii = 0; ii < references.Count; ii++)
            {
                var reference = references[ii];

                // Null entries and inverse references are skipped; only forward references from
                // this type describe its members.
                if (reference == null || reference.IsInverse)
                {
                    continue;
                }

                var referenceTypeId = reference.ReferenceTypeId;

                // IsTypeOf also accepts subtypes of HierarchicalReferences, such as HasComponent
                // and HasProperty, so their targets count as members too.
                if (context.TypeTable.IsTypeOf(referenceTypeId, ReferenceTypeIds.HierarchicalReferences))
                {
                    var target = memberRetrieval(reference.TargetId);
                    if (target != null)
                    {
                        var child = (BaseInstanceState)target;
                        var member = GetMemberCore(child);

                        if (memberDictionary.ContainsKey(member.Name))
                        {
                            // Remove the inherited member.
                            memberDictionary.Remove(member.Name);
                        }

                        // Always add the member!
                        childDictionary[member.Name] = member;
                    }
                }
            }

            // Make references on this node overrule anything inherited
            foreach (var member in memberDictionary.Values)
            {
                // Because this method is an iterator, none of the work above runs until
                // enumeration starts, and it runs again for each new enumeration.
                yield return member;
            }

            foreach (var member in childDictionary.Values)
            {
                yield return member;
            }
        }

        #endregion
    }
}
