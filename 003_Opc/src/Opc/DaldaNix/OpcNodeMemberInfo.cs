using Opc.Ua;
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides information about a member of an OPC UA type node.
    /// </summary>
    public abstract class OpcNodeMemberInfo : IOpcNodeMemberInfo,
        IOpcNodeModellingOrder
    {
        /// <summary>
        /// Every member carries its reflected type, declaring type, member type and name. None of
        /// these may be null, and they are checked in this order.
        /// </summary>
        internal OpcNodeMemberInfo(OpcNodeTypeInfo reflectedType, OpcNodeTypeInfo declaringType, OpcNodeTypeInfo memberType, OpcName name)
        {
            Guard.NotNull(reflectedType, nameof(reflectedType), false);
            Guard.NotNull(declaringType, nameof(declaringType), false);
            Guard.NotNull(memberType, nameof(memberType), false);
            Guard.NotNull(name, nameof(name), false);

            ReflectedType = reflectedType;
            DeclaringType = declaringType;
            MemberType = memberType;
            Name = name;
        }

        /// <inheritdoc cref="IOpcNodeInfo.Category"/>
        public abstract OpcNodeCategory Category { get; }

        /// <inheritdoc cref="IOpcNodeInfo.Description"/>
        public abstract OpcText Description { get; }

        /// <inheritdoc cref="IOpcNodeInfo.DisplayName"/>
        public abstract OpcText DisplayName { get; }

        /// <inheritdoc cref="IOpcNodeInfo.Id"/>
        public abstract OpcNodeId Id { get; }

        /// <inheritdoc cref="IOpcNodeInfo.Parent"/>
        public abstract IOpcNodeInfo Parent { get; }

        /// <inheritdoc cref="IOpcNodeModellingOrder.Rule"/>
        public abstract OpcModellingRule? Rule { get; }

        /// <inheritdoc cref="IOpcNodeInfo.SymbolicName"/>
        public abstract string SymbolicName { get; }

        /// <inheritdoc cref="IOpcNodeInfo.UserWriteAccess"/>
        public abstract OpcAttributeWriteAccess UserWriteAccess { get; }

        /// <inheritdoc cref="IOpcNodeInfo.WriteAccess"/>
        public abstract OpcAttributeWriteAccess WriteAccess { get; }

        /// <inheritdoc cref="IOpcNodeInfo.AttributeValue(OpcAttribute)"/>
        public abstract object AttributeValue(OpcAttribute attribute);

        /// <inheritdoc cref="IOpcNodeInfo.AttributeValue{T}(OpcAttribute)"/>
        public abstract T AttributeValue<T>(OpcAttribute attribute);

        /// <inheritdoc cref="IOpcNodeInfo.Child(string)"/>
        public abstract IOpcNodeInfo Child(string name);

        /// <inheritdoc cref="IOpcNodeInfo.Child(OpcName)"/>
        public abstract IOpcNodeInfo Child(OpcName name);

        /// <inheritdoc cref="IOpcNodeInfo.Child(OpcNamePath)"/>
        public abstract IOpcNodeInfo Child(OpcNamePath namePath);

        /// <inheritdoc cref="IOpcNodeInfo.Children()"/>
        public abstract IEnumerable<IOpcNodeInfo> Children();

        /// <inheritdoc cref="IOpcNodeInfo.References()"/>
        public abstract IEnumerable<OpcReference> References();

        /// <summary>
        /// Makes a view of this member for a derived type; the new view reports the given type as
        /// ReflectedType.
        /// </summary>
        internal abstract OpcNodeMemberInfo AsInherited(OpcNodeTypeInfo reflectedType);

        /// <summary>
        /// Gets information about the node type this member was declared on.
        /// </summary>
        /// <value>
        /// Information about the declaring node type of this node type member.
        /// </value>
        public OpcNodeTypeInfo DeclaringType { get; }

        IOpcNodeTypeInfo IOpcNodeMemberInfo.DeclaringType
        {
            get { return DeclaringType; }
        }

        public virtual string Documentation { get; }

        public virtual bool IsOptional { get; }

        /// <summary>
        /// Gets information about the member type of this node type member.
        /// </summary>
        /// <value>
        /// Information about the meber type of this node type member.
        /// </value>
        /// <remarks>
        /// The member type of a node type member is the node class
        /// of this member in the node type.
        /// </remarks>
        public OpcNodeTypeInfo MemberType { get; }

        IOpcNodeTypeInfo IOpcNodeMemberInfo.MemberType
        {
            get { return MemberType; }
        }

        /// <summary>
        /// Gets the unique name of this node type member in its owner node type.
        /// </summary>
        /// <value>The unique name of this node type member.</value>
        /// <remarks>
        /// A type member name must be unique in its owner node type. But a
        /// type member name can be reused between different node types.
        /// </remarks>
        public OpcName Name { get; }

        /// <summary>
        /// Gets information about the node type this member was obtained from.
        /// </summary>
        /// <value>
        /// Information about the reflected node type of this node type member.
        /// </value>
        /// <remarks>
        /// OPC UA node types are not only inherited; they can also be
        /// instantiated multiple times by different node types. This means
        /// a node type can have one or multiple reflected types depending
        /// on its relation with other node types. This property returns
        /// the reflected type which is the information about the node type
        /// in that type member was used.
        /// </remarks>
        public OpcNodeTypeInfo ReflectedType { get; }

        IOpcNodeTypeInfo IOpcNodeMemberInfo.ReflectedType
        {
            get { return ReflectedType; }
        }

        /// <summary>
        /// Reads a member by reflection: first a public field, then a public property named by the
        /// member's browse name. If the declaring type has a runtime type, the instance must be
        /// exactly that type, so subclasses are rejected. Returns null when neither member exists.
        /// </summary>
        internal static object GetInstanceValue(OpcNodeMemberInfo member, object instance)
        {
            Guard.NotNull(instance, nameof(instance), false);

            if (!member.MemberType.IsVariable) {
                throw new InvalidOperationException("The member is not a variable member.");
            }

            var instanceType = member.DeclaringType.UnderlyingType;

            // When the declaring type has no runtime type, no type check is done and any object is
            // searched by name.
            if (instanceType != null && instance.GetType() != instanceType) {
                throw new ArgumentException("The type of 'instance' is not a '" + instanceType.GetName() + "' type.");
            }

            instanceType = instance.GetType();

            var fieldInfo = instanceType.GetField(member.Name.Value);

            if (fieldInfo != null)
            {
                return fieldInfo.GetValue(instance);
            }
            else
            {
                var propertyInfo = instanceType.GetProperty(member.Name.Value);

                if (propertyInfo != null)
                {
                    return propertyInfo.GetValue(instance);
                }
            }

            return null;
        }

        /// <summary>
        /// Works like GetInstanceValue, but throws when no field or property with the member name
        /// exists instead of ignoring it. Type conversion of value is left to reflection.
        /// </summary>
        internal static void SetInstanceValue(OpcNodeMemberInfo member, object instance, object value)
        {
            Guard.NotNull(instance, nameof(instance), false);

            if (!member.MemberType.IsVariable) {
                throw new InvalidOperationException("The member is not a variable member.");
            }

            var instanceType = member.DeclaringType.UnderlyingType;

            if (instanceType != null && instance.GetType() != instanceType) {
                throw new ArgumentException("The type of 'instance' is not a '" + instanceType.GetName() + "' type.");
            }

            instanceType = instance.GetType();

            var fieldInfo = instanceType.GetField(member.Name.Value);

            if (fieldInfo == null)
            {
                var propertyInfo = instanceType.GetProperty(member.Name.Value);

                if (propertyInfo == null) {
                    throw new ArgumentException("The member does not exist on the object.");
                }

                propertyInfo.SetValue(instance, value);
            }
            else
            {
                fieldInfo.SetValue(instance, value);
            }
        }

        /// <summary>
        /// Gets the value of this node type member.
        /// </summary>
        /// <exception cref="NotSupportedException">
        /// The node type member does not support reading.
        /// </exception>
        /// <seealso cref="SetValue(object, object)"/>
        public virtual object GetValue(object instance)
        {
            // Base members do not support reading; subclasses opt in by overriding this.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sets the value of this node member type.
        /// </summary>
        /// <param name="value">The new value of this node type member.</param>
        /// <exception cref="NotSupportedException">
        /// The node type member does not support writing.
        /// </exception>
        /// <seealso cref="GetValue(object)"/>
        public virtual void SetValue(object instance, object value)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Gives "MemberType Name", wrapped in brackets when the member is optional, e.g. "[T
            // Speed]".
            string name = $"{MemberType} {Name}";

            if (IsOptional) {
                name = "[" + name + "]";
            }

            return name;
        }
    }
}
