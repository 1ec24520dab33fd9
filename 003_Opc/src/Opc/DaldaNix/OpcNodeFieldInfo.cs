using Opc.Ua;
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides information about a field in an OPC UA information
    /// model node type.
    /// </summary>
    /// <remarks>
    /// <para>
    /// With <see cref="OpcNodeFieldInfo"/> you can retrieve node member
    /// information about fields which are exported from the server meta
    /// information model. These fields can only appear on object type
    /// nodes since the encapsulate variables that are not exposed as
    /// standalone nodes by the server. Fields might also hold a method
    /// declaration in an object type node.
    /// </para>
    /// </remarks>
    public abstract class OpcNodeFieldInfo : OpcNodeMemberInfo
    {
        /// <summary>
        /// Fields need a value type in addition to the member data; a null value type is rejected
        /// here, so ValueType is never null on a constructed field.
        /// </summary>
        internal OpcNodeFieldInfo(OpcNodeTypeInfo reflectedType, OpcNodeTypeInfo declaringType, OpcNodeTypeInfo memberType, OpcDataTypeInfo valueType, OpcName name)
            : base(reflectedType, declaringType, memberType, name)
        {
            Guard.NotNull(valueType, nameof(valueType), false);

            ValueType = valueType;
        }

        /// <summary>
        /// Gets information about the value type of the variable of this
        /// node type member.
        /// </summary>
        /// <value>
        /// Information about the value type of this node type member.
        /// </value>
        /// <remarks>
        /// This property is used to retrieve extended metadata information
        /// about the value type of a variable. Use it to get information
        /// about custom node value types that has no corresponding
        /// enumeration value in <see cref="OpcType"/>.
        /// </remarks>
        /// <seealso cref="OpcType"/>
        public OpcDataTypeInfo ValueType { get; }

        /// <summary>
        /// Wraps this field so it can appear on a derived node type; only the reflected type
        /// changes, and every other value comes from this instance.
        /// </summary>
        internal override OpcNodeMemberInfo AsInherited(OpcNodeTypeInfo reflectedType)
        {
            return new Inherited(this, reflectedType);
        }

        /// <summary>
        /// Lets a field declared on a base node type appear on a derived type. ReflectedType is the
        /// derived type, while all node data is read live from the base member, so changes there
        /// are seen at once.
        /// </summary>
        private class Inherited : OpcNodeFieldInfo, IOpcContainer<BaseInstanceState>, IOpcContainer
        {
            private readonly OpcNodeFieldInfo baseMember;

            internal Inherited(OpcNodeFieldInfo baseMember, OpcNodeTypeInfo reflectedType)
                : base(reflectedType, baseMember?.DeclaringType, baseMember?.MemberType, baseMember?.ValueType, baseMember?.Name)
            {
                Guard.NotNull(baseMember, nameof(baseMember), false);

                this.baseMember = baseMember;
            }

            #region IOpcContainer Members

            /// <summary>
            /// Exposes the state wrapped by the base member, or null when that member does not hold
            /// a BaseInstanceState.
            /// </summary>
            BaseInstanceState IOpcContainer<BaseInstanceState>.Content
            {
                get { return (baseMember as IOpcContainer<BaseInstanceState>)?.Content; }
            }

            object IOpcContainer.Content
            {
                // Routes the untyped content through the typed one so both views always return the
                // same object.
                get { return ((IOpcContainer<BaseInstanceState>)this).Content; }
            }

            #endregion

            #region OpcNodeFieldInfo Members

            public override OpcNodeCategory Category
            {
                get { return baseMember.Category; }
            }

            public override OpcText Description
            {
                get { return baseMember.Description; }
            }

            public override OpcText DisplayName
            {
                get { return baseMember.DisplayName; }
            }

            public override string Documentation
            {
                get { return baseMember.Documentation; }
            }

            public override OpcNodeId Id
            {
                get { return baseMember.Id; }
            }

            public override bool IsOptional
            {
                get { return baseMember.IsOptional; }
            }

            public override IOpcNodeInfo Parent
            {
                get { return baseMember.Parent; }
            }

            public override OpcModellingRule? Rule
            {
                get { return baseMember.Rule; }
            }

            public override String SymbolicName
            {
                get { return baseMember.SymbolicName;  }
            }

            public override OpcAttributeWriteAccess UserWriteAccess
            {
                get { return baseMember.UserWriteAccess; }
            }

            public override OpcAttributeWriteAccess WriteAccess
            {
                get { return baseMember.WriteAccess; }
            }

            public override object AttributeValue(OpcAttribute attribute)
            {
                return baseMember.AttributeValue(attribute);
            }

            public override T AttributeValue<T>(OpcAttribute attribute)
            {
                return baseMember.AttributeValue<T>(attribute);
            }

            public override IOpcNodeInfo Child(string name)
            {
                return baseMember.Child(name);
            }

            public override IOpcNodeInfo Child(OpcName name)
            {
                return baseMember.Child(name);
            }

            public override IOpcNodeInfo Child(OpcNamePath namePath)
            {
                return baseMember.Child(namePath);
            }

            public override IEnumerable<IOpcNodeInfo> Children()
            {
                return baseMember.Children();
            }

            /// <summary>
            /// Reads and writes go to the base member, which decides how the instance is accessed;
            /// the reflected type has no effect on the value.
            /// </summary>
            public override object GetValue(object instance)
            {
                return baseMember.GetValue(instance);
            }

            public override IEnumerable<OpcReference> References()
            {
                return baseMember.References();
            }

            public override void SetValue(object instance, object value)
            {
                baseMember.SetValue(instance, value);
            }

            #endregion
        }
    }
}
