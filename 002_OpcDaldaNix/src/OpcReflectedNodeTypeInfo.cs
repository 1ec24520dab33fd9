/*
 * Adapts a reflected node type description to the node type info model, answering the type's
 * flags, base type and members from the wrapped OpcReflectedNodeType. Base types and member types
 * are resolved through the owning type system by their underlying CLR type. When a reflected type
 * has no entry there, a placeholder flagged IsUnknown is created in its place. Members are the
 * base implementation's members, followed by one info object per reflected member, chosen by
 * whether the member is backed by a field, a property or a method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace Opc.DaldaNix
{
    internal class OpcReflectedNodeTypeInfo : OpcNodeTypeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcReflectedNodeType type;

        private OpcNodeTypeInfo baseType;

        /// <summary>
        /// The base call runs before the guard, so when type is null the null-conditional operators
        /// pass OpcNodeId.Null and OpcName.Null to the base constructor, and the guard then throws.
        /// </summary>
        public OpcReflectedNodeTypeInfo(
            OpcReflectedNodeType type,
            OpcNodeTypeSystem typeSystem)
            : base(typeSystem, type?.TypeId ?? OpcNodeId.Null, type?.Name ?? OpcName.Null)
        {
            Guard.ThrowIfNull(type, nameof(type));

            this.type = type;
        }

        public override OpcNodeTypeInfo BaseType
        {
            get
            {
                // The resolved base type is cached, but a lookup that ends in null leaves the
                // field null, so the lookup is tried again on the next read.
                if (baseType == null)
                {
                    var baseTypeInfo = type.BaseType;
                    // A base that already is a node type info is used as is. Otherwise it is
                    // looked up in the type system and, failing that, wrapped as an unknown type
                    // if it is a reflected type.
                    if (baseTypeInfo is OpcNodeTypeInfo baseType)
                    {
                        this.baseType = baseType;
                    }
                    else
                    {
                        this.baseType = GetTypeInfo(baseTypeInfo);
                        if (this.baseType == null)
                        {
                            if (baseTypeInfo is OpcReflectedNodeType baseReflectedType)
                            {
                                this.baseType = CreateUnknown(baseReflectedType);
                            }
                        }
                    }
                }
                return baseType;
            }
        }

        public override OpcNodeCategory Category
        {
            get
            {
                // Object takes precedence, so a type reporting both IsObject and IsVariable is
                // treated as an object type.
                if (IsObject)
                {
                    return OpcNodeCategory.ObjectType;
                }
                else if (IsVariable)
                {
                    return OpcNodeCategory.VariableType;
                }
                return OpcNodeCategory.Unspecified;
            }
        }

        public override string Documentation => type.Description;

        public override bool IsAbstract => type.IsAbstract;

        public override bool IsObject => type.IsObject;

        public override bool IsSystemType => type.IsSystemType;

        public override bool IsVariable => type.IsVariable;

        /// <summary>
        /// Builds a placeholder for a reflected type that has no entry in the type system; the
        /// result reports IsUnknown.
        /// </summary>
        internal static OpcReflectedNodeTypeInfo CreateUnknown(OpcReflectedNodeType type, OpcReflectedNodeTypeSystem typeSystem)
        {
            return new UnknownTypeInfo(type, typeSystem);
        }

        protected virtual OpcNodeMemberInfo GetMemberCore(OpcReflectedNodeTypeMember member)
        {
            // A member whose declaring type cannot be resolved is attributed to this type.
            var declaringTypeInfo = GetTypeInfo(member.DeclaringType) ?? this;

            var memberTypeInfoSource = member.MemberType;
            var memberTypeInfo = GetTypeInfo(memberTypeInfoSource);
            if (memberTypeInfo == null)
            {
                if (memberTypeInfoSource is OpcReflectedNodeType memberReflectedTypeInfo)
                {
                    memberTypeInfo = CreateUnknown(memberReflectedTypeInfo);
                }
            }

            var memberReflectedAccessor = member.Member;

            // The reflected accessor decides the info kind. Fields and properties also get a data
            // type info from their CLR type, or OpcDataTypeInfo.Empty when none is known. Any
            // other accessor kind yields null.
            if (memberReflectedAccessor is FieldInfo fieldInfo)
            {
                var fieldDataTypeInfo = OpcData.GetTypeInfo(fieldInfo.FieldType) ?? OpcDataTypeInfo.Empty;
                return new OpcReflectedNodeFieldInfo(member,
                    this, declaringTypeInfo, memberTypeInfo, fieldDataTypeInfo, member.Name);
            }
            else if (memberReflectedAccessor is PropertyInfo propertyInfo)
            {
                var propertyDataTypeInfo = OpcData.GetTypeInfo(propertyInfo.PropertyType) ?? OpcDataTypeInfo.Empty;
                return new OpcReflectedNodePropertyInfo(member,
                    this, declaringTypeInfo, memberTypeInfo, propertyDataTypeInfo, member.Name);
            }
            else if (memberReflectedAccessor is MethodInfo)
            {
                return new OpcReflectedNodeMethodInfo(member,
                    this, declaringTypeInfo, memberTypeInfo, member.Name);
            }

            return null;
        }

        protected override IEnumerable<OpcNodeMemberInfo> GetMembersCore()
        {
            // Members from the base implementation come first, then this type's own reflected
            // members; null entries in the reflected array are skipped.
            foreach (var derivedMember in base.GetMembersCore())
            {
                yield return derivedMember;
            }

            OpcReflectedNodeTypeMember[] members = type.GetMembers();
            for (int i = 0; i < members.Length; i++)
            {
                var member = members[i];
                if (member == null)
                {
                    continue;
                }

                yield return GetMemberCore(member);
            }
        }

        protected override Type GetUnderlyingType()
        {
            return type.UnderlyingType;
        }

        private OpcReflectedNodeTypeInfo CreateUnknown(OpcReflectedNodeType type)
        {
            // The cast throws InvalidCastException if TypeSystem is not a reflected type system.
            var typeSystem = (OpcReflectedNodeTypeSystem)TypeSystem;
            return CreateUnknown(type, typeSystem);
        }

        private OpcNodeTypeInfo GetTypeInfo(IOpcNodeTypeInfo type)
        {
            if (type == null)
            {
                return null;
            }
            // An identity check runs first, so a reference to the wrapped type resolves to this
            // instance without a lookup. Anything else is looked up by its underlying CLR type,
            // which may return null.
            if (this.type == type)
            {
                return this;
            }
            return TypeSystem.GetType(type.UnderlyingType);
        }

        /// <summary>
        /// Stands in for a reflected type the type system has no entry for, so it is unknown.
        /// </summary>
        private class UnknownTypeInfo : OpcReflectedNodeTypeInfo
        {
            public UnknownTypeInfo(OpcReflectedNodeType type, OpcNodeTypeSystem typeSystem)
                : base(type, typeSystem)
            {
            }

            public override bool IsUnknown => true;
        }
    }
}
