/*
 * Describes one member of a reflected node type, pairing the reflected, declaring and member types
 * with a Slim record. Slim reads the member's name, description, optional flag and node type from
 * its attributes and caches what it finds. The outer class forwards to Slim, while the
 * IOpcNodeInfo members that belong to a live node throw NotSupportedException. GetValue and
 * SetValue read and write the backing field or property on a given instance through reflection,
 * passing over members that cannot be read or written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Opc.DaldaNix
{
    internal class OpcReflectedNodeTypeMember : IOpcNodeMemberInfo
    {
        private readonly Slim slim;

        public OpcReflectedNodeTypeMember(
            Slim slim,
            OpcReflectedNodeType reflectedType,
            OpcReflectedNodeType declaringType,
            IOpcNodeTypeInfo memberType)
        {
            Guard.ThrowIfNull(slim, nameof(slim));

            this.slim = slim;

            this.ReflectedType = reflectedType;
            this.DeclaringType = declaringType;
            this.MemberType = memberType;
        }

        /// <summary>
        /// The category follows from the node type in slim.Type: an OpcObjectNode subclass is an
        /// object, an OpcVariableNode subclass is a variable, and an OpcMethodNode subclass is a
        /// method. IsSubclassOf is false for the type itself, so a member typed exactly as one of
        /// these bases reports Unspecified.
        /// </summary>
        OpcNodeCategory IOpcNodeInfo.Category
        {
            get
            {
                var type = slim.Type;

                if (type == null)
                {
                    return OpcNodeCategory.Unspecified;
                }

                if (type.IsSubclassOf(typeof(OpcObjectNode)))
                {
                    return OpcNodeCategory.Object;
                }

                if (type.IsSubclassOf(typeof(OpcVariableNode)))
                {
                    return OpcNodeCategory.Variable;
                }

                if (type.IsSubclassOf(typeof(OpcMethodNode)))
                {
                    return OpcNodeCategory.Method;
                }

                return OpcNodeCategory.Unspecified;
            }
        }

        public OpcReflectedNodeType DeclaringType { get; }

        IOpcNodeTypeInfo IOpcNodeMemberInfo.DeclaringType => DeclaringType;

        /// <summary>
        /// Explicit IOpcNodeInfo members that belong to a node instance throw
        /// NotSupportedException. The public Name and Description carry plain string values from
        /// Slim instead.
        /// </summary>
        OpcText IOpcNodeInfo.Description => throw new NotSupportedException();

        public string Description => slim.Description;

        OpcText IOpcNodeInfo.DisplayName => throw new NotSupportedException();

        OpcNodeId IOpcNodeInfo.Id => throw new NotSupportedException();

        OpcName IOpcNodeInfo.Name => throw new NotSupportedException();

        public string Name => slim.Name;

        public IOpcNodeTypeInfo MemberType { get; }

        public bool IsOptional => slim.IsOptional;

        public MemberInfo Member => slim.Member;

        IOpcNodeInfo IOpcNodeInfo.Parent => throw new NotSupportedException();

        public OpcReflectedNodeType ReflectedType { get; }

        IOpcNodeTypeInfo IOpcNodeMemberInfo.ReflectedType => ReflectedType;

        public OpcModellingRule? Rule => throw new NotSupportedException();

        string IOpcNodeInfo.SymbolicName => throw new NotSupportedException();

        public Type Type => slim.Type;

        OpcAttributeWriteAccess IOpcNodeInfo.UserWriteAccess => throw new NotSupportedException();

        OpcAttributeWriteAccess IOpcNodeInfo.WriteAccess => throw new NotSupportedException();

        object IOpcNodeInfo.AttributeValue(OpcAttribute attribute)
        {
            throw new NotSupportedException();
        }

        T IOpcNodeInfo.AttributeValue<T>(OpcAttribute attribute)
        {
            throw new NotSupportedException();
        }

        IOpcNodeInfo IOpcNodeInfo.Child(string name)
        {
            throw new NotSupportedException();
        }

        IOpcNodeInfo IOpcNodeInfo.Child(OpcName name)
        {
            throw new NotSupportedException();
        }

        IOpcNodeInfo IOpcNodeInfo.Child(OpcNamePath namePath)
        {
            throw new NotSupportedException();
        }

        IEnumerable<IOpcNodeInfo> IOpcNodeInfo.Children()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Fields are always read, and properties only when they have a getter. Methods and
        /// write-only properties give null, which looks the same as a stored null.
        /// </summary>
        public object? GetValue(object instance)
        {
            var member = slim.Member;
            if (member is FieldInfo field)
            {
                return field.GetValue(instance);
            }
            if (member is PropertyInfo property)
            {
                if (property.CanRead)
                {
                    return property.GetValue(instance);
                }
            }
            return null;
        }

        /// <summary>
        /// Yields an empty sequence.
        /// </summary>
        public IEnumerable<OpcReference> References()
        {
            yield break;
        }

        /// <summary>
        /// Readonly fields and properties without a setter are left unchanged without any error, so
        /// the caller cannot tell a skipped write from a completed one.
        /// </summary>
        public void SetValue(object instance, object? value)
        {
            var member = slim.Member;
            if (member is FieldInfo field)
            {
                if (!field.IsInitOnly)
                {
                    field.SetValue(instance, value);
                }
            }
            else if (member is PropertyInfo property)
            {
                if (property.CanWrite)
                {
                    property.SetValue(instance, value);
                }
            }
        }

        /// <summary>
        /// Renders a C#-like declaration. For a MemberType whose UnderlyingType is typeof(int?) and
        /// a Name of Speed, Nullable.GetUnderlyingType gives System.Int32 and the result is
        /// "System.Int32? Speed". Without an underlying type, the MemberType's own ToString is
        /// used.
        /// </summary>
        public override string ToString()
        {
            var dataType = MemberType.UnderlyingType;
            if (dataType == null)
            {
                return $"{MemberType} {Name}";
            }
            else if (dataType.IsNullable())
            {
                dataType = Nullable.GetUnderlyingType(dataType);
                return $"{dataType}? {Name}";
            }
            return $"{dataType} {Name}";
        }

        /// <summary>
        /// Reads member metadata lazily from a MemberInfo and caches each value in a nullable
        /// backing field.
        /// </summary>
        public class Slim
        {
            private string? description;
            private bool? isOptional;
            private string? name;
            private Type? type;

            public Slim(MemberInfo member)
            {
                Guard.ThrowIfNull(member, nameof(member));

                Member = member;
            }

            public Type DeclaringType => Member.DeclaringType;

            public string Description
            {
                get
                {
                    // The OpcNodeTypeMemberAttribute text is preferred, then a
                    // DescriptionAttribute. Because null means not yet read, a member with neither
                    // attribute is searched again on every read.
                    if (description == null)
                    {
                        var member = Member;

                        var memberAttribute = member.GetCustomAttribute<OpcNodeTypeMemberAttribute>();
                        description = memberAttribute?.Description;

                        if (description == null)
                        {
                            var descriptionAttribute = member.GetCustomAttribute<DescriptionAttribute>();
                            description = descriptionAttribute?.Description;
                        }
                    }

                    return description;
                }
            }

            public bool IsOptional
            {
                get
                {
                    if (!isOptional.HasValue)
                    {
                        // IsDefined only checks that the attribute is present. The nullable field
                        // caches the result even when it is false.
                        isOptional = Member.IsDefined(typeof(OpcNodeTypeOptionalMemberAttribute));
                    }
                    return isOptional.Value;
                }
            }

            public MemberInfo Member { get; }

            /// <summary>
            /// Only fields and properties have a value type; methods and other members give null.
            /// </summary>
            public Type MemberType
            {
                get
                {
                    var member = Member;
                    if (member is FieldInfo @field)
                    {
                        return @field.FieldType;
                    }
                    else if (member is PropertyInfo property)
                    {
                        return property.PropertyType;
                    }
                    return null;
                }
            }

            public string Name
            {
                get
                {
                    // Falls back to the CLR member name when the attribute gives no name, so after
                    // the first read the cached name is never null.
                    if (name == null)
                    {
                        var member = Member;

                        var memberAttribute = member.GetCustomAttribute<OpcNodeTypeMemberAttribute>();
                        name = memberAttribute?.Name;

                        if (name == null)
                        {
                            name = member.Name;
                        }
                    }

                    return name;
                }
            }

            public Type Type
            {
                get
                {
                    // An explicit Type on OpcNodeTypeMemberAttribute overrides the declared field
                    // or property type. For a method without one, the value stays null and is
                    // recomputed on each read.
                    if (type == null)
                    {
                        var typeAttribute = Member.GetCustomAttribute<OpcNodeTypeMemberAttribute>();
                        type = typeAttribute?.Type;

                        if (type == null)
                        {
                            type = MemberType;
                        }
                    }
                    return type;
                }
            }

            /// <summary>
            /// Compares against the attribute-aware Name, case-sensitively and independent of
            /// culture.
            /// </summary>
            public bool NameIsEquals(string value)
            {
                return string.Equals(Name, value, StringComparison.Ordinal);
            }
        }
    }
}
