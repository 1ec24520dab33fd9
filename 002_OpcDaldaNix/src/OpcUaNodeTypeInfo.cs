/*
 * Wraps an OPC UA BaseTypeState as an OpcNodeTypeInfo, reading its category, access masks and
 * documentation directly from the wrapped state. BaseType is found on first use and cached in a
 * field. It tries the super type id first, then an inverse HasSubtype reference, and finally the
 * generic object or variable type. GetMembersCore merges the base implementation's members with
 * members built from the state's children and from its forward hierarchical references. References
 * are turned into instance states through the memberRetrieval delegate. GetMemberCore turns each
 * instance state into a property, object or method member info.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal class OpcUaNodeTypeInfo : OpcNodeTypeInfo, IOpcContainer<BaseTypeState>
    {
        /// <summary>
        /// The wrapped type state that every property of this class reads from.
        /// </summary>
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private readonly BaseTypeState content;
        /// <summary>
        /// Maps a reference target id to an instance state; GetMembersCore uses it only to resolve
        /// forward hierarchical references, and skips targets it maps to null.
        /// </summary>
        private readonly Func<ExpandedNodeId, BaseInstanceState> memberRetrieval;
        /// <summary>
        /// Cached result of BaseType; if every lookup step fails it stays null, and resolution is
        /// tried again on the next access.
        /// </summary>
        private OpcNodeTypeInfo baseType;

        public OpcUaNodeTypeInfo(
            [NotNull] BaseTypeState content,
            [NotNull] Func<ExpandedNodeId, BaseInstanceState> memberRetrieval,
            [NotNull] OpcNodeTypeSystem typeSystem,
            OpcNodeId typeId,
            OpcName name )
            : base( typeSystem, typeId, name )
        {
            Guard.ThrowIfNull( content, nameof( content ) );
            Guard.ThrowIfNull( memberRetrieval, nameof( memberRetrieval ) );

            this.content = content;
            this.memberRetrieval = memberRetrieval;
        }

        public override OpcNodeTypeInfo BaseType
        {
            get
            {
                // First source: the declared SuperTypeId; the pattern match also rejects a null
                // id, and an id the type system does not know leaves the cache null.
                if ( ( this.baseType == null ) && ( content.SuperTypeId is NodeId superId ) )
                {
                    this.baseType = TypeSystem.GetType( superId );
                }

                if ( this.baseType == null )
                {
                    // Second source: the first inverse HasSubtype reference, read with an empty
                    // context; the loop stops at that first match.
                    var references = new List<IReference>();
                    content.GetReferences( OpcContext.Empty.GetContent(), references );

                    foreach ( var reference in references )
                    {
                        if ( ( reference.IsInverse == true ) &&
                             ( reference.ReferenceTypeId == ReferenceTypeIds.HasSubtype ) )
                        {
                            this.baseType = TypeSystem.GetType( reference.TargetId );
                            break;
                        }
                    }

                    if ( this.baseType == null )
                    {
                        // Last fallback is the generic object or variable type; a type that is
                        // neither keeps a null base type.
                        if ( this.IsObject )
                        {
                            this.baseType = TypeSystem.GetType( typeof( BaseObjectState ) );
                        }
                        else if ( this.IsVariable )
                        {
                            this.baseType = TypeSystem.GetType( typeof( BaseVariableState ) );
                        }
                    }
                }

                // A resolved base type that is this same instance is reported as null, so a walk
                // up the BaseType chain ends here; the self-reference itself stays cached.
                return ReferenceEquals( this.baseType, this ) == false
                    ? this.baseType
                    : null;
            }
        }

        public override OpcNodeCategory Category
        {
            get
            {
                // Object type is checked before variable type; a wrapped state of any other kind
                // reports Unspecified.
                return this.IsObject == true
                    ? OpcNodeCategory.ObjectType
                    : this.IsVariable == true
                        ? OpcNodeCategory.VariableType
                        : OpcNodeCategory.Unspecified;
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        BaseTypeState IOpcContainer<BaseTypeState>.Content => this.content;

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        object IOpcContainer.Content => this.content;

        public override string Documentation => this.content.Description?.Text;

        public override bool IsAbstract => this.content.IsAbstract;

        public override bool IsObject => this.content is BaseObjectTypeState;

        public override bool IsSystemType => true;

        public override bool IsVariable => this.content is BaseVariableTypeState;

        public override string SymbolicName => this.content.SymbolicName;

        /// <summary>
        /// The UA mask is cast bit for bit, so the enum's flag values must match the UA attribute
        /// write mask layout.
        /// </summary>
        public override OpcAttributeWriteAccess UserWriteAccess => (OpcAttributeWriteAccess)this.content.UserWriteMask;

        public override OpcAttributeWriteAccess WriteAccess => (OpcAttributeWriteAccess)this.content.WriteMask;

        internal override bool IsPublished => true;

        /// <summary>
        /// The member type comes from the member's TypeDefinitionId: a known id gives the
        /// registered type, an unknown id gives a placeholder from CreateWithId, and no id gives
        /// null. PropertyState is tested before BaseVariableState because it derives from it. Any
        /// other state kind yields null.
        /// </summary>
        protected virtual OpcNodeMemberInfo GetMemberCore(
            [NotNull] BaseInstanceState member )
        {
            var typeSystem = TypeSystem;
            var declaringType = this;
            var reflectedType = declaringType;

            OpcNodeTypeInfo memberType = null;

            if ( member.TypeDefinitionId is NodeId memberTypeId )
            {
                memberType = typeSystem.GetType( memberTypeId );

                if ( memberType == null )
                {
                    memberType = OpcNodeTypeInfo.CreateWithId( typeSystem, memberTypeId );
                }
            }

            if ( member is PropertyState property )
            {
                // A data type with no known mapping becomes OpcDataTypeInfo.Empty, so a property
                // info never receives a null data type.
                var propertyDataType = OpcData.GetTypeInfo( property.DataType ) ?? OpcDataTypeInfo.Empty;

                return new OpcUaNodePropertyInfo(
                    member, reflectedType, declaringType, memberType, propertyDataType, member.BrowseName );
            }

            if ( member is BaseVariableState variable )
            {
                var variableDataType = OpcData.GetTypeInfo( variable.DataType ) ?? OpcDataTypeInfo.Empty;

                return new OpcUaNodePropertyInfo(
                    member, reflectedType, declaringType, memberType, variableDataType, member.BrowseName );
            }

            if ( member is BaseObjectState )
            {
                return new OpcUaNodeObjectInfo( member, reflectedType, declaringType, memberType, member.BrowseName );
            }

            if ( member is MethodState )
            {
                // Methods without a type definition get a generic method type rather than null.
                if ( memberType == null )
                {
                    memberType = OpcNodeTypeInfo.CreateMethod( typeSystem );
                }

                return new OpcUaNodeMethodInfo( member, reflectedType, declaringType, memberType, member.BrowseName );
            }

            return null;
        }

        protected override IEnumerable<OpcNodeMemberInfo> GetMembersCore()
        {
            // Inherited members are keyed by name; ToDictionary throws if the base yields two
            // members with the same name.
            var members =
                base.GetMembersCore()
                  .ToDictionary( member => member.Name );

            var context = TypeSystem.Context.GetContent();

            var stateMembers = new Dictionary<OpcName, OpcNodeMemberInfo>();

            // Children come first; the name-keyed indexer lets a later member overwrite an earlier
            // one with the same name.
            using ( var enumerator = content.GetChildren().GetEnumerator() )
            {
                while ( enumerator.MoveNext() == true )
                {
                    if ( enumerator.Current is BaseInstanceState member )
                    {
                        var memberInfo =
                            this.GetMemberCore( member );

                        // Removing the inherited entry lets a member defined on the state shadow
                        // an inherited member of the same name.
                        members.Remove( memberInfo.Name );

                        stateMembers[memberInfo.Name] =
                            memberInfo;
                    }
                }
            }

            // Second pass covers forward references whose type is HierarchicalReferences or one of
            // its subtypes. A target already found as a child is rebuilt and replaces the child's
            // entry under the same name.
            var references = new List<IReference>();
            content.GetReferences( context, references );

            for ( var i = 0; i < references.Count; i++ )
            {
                var reference = references[i];

                if ( ( reference != null ) && ( reference.IsInverse == false ) )
                {
                    var referenceTypeId =
                        reference.ReferenceTypeId;

                    if ( context.TypeTable.IsTypeOf( referenceTypeId, ReferenceTypeIds.HierarchicalReferences ) )
                    {
                        var targetMember =
                            this.memberRetrieval( reference.TargetId );

                        if ( targetMember != null )
                        {
                            var targetMemberInfo =
                                this.GetMemberCore( targetMember );

                            members.Remove( targetMemberInfo.Name );

                            stateMembers[targetMemberInfo.Name] =
                                targetMemberInfo;
                        }
                    }
                }
            }

            // Remaining inherited members are yielded before state members; as an iterator, none
            // of this work runs until the result is enumerated.
            foreach ( var member in members.Values )
            {
                yield return member;
            }

            foreach ( var stateMember in stateMembers.Values )
            {
                yield return stateMember;
            }
        }
    }
}
