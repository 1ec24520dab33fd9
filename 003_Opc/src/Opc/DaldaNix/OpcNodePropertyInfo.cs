/*
 * Describes a property member of a node type, together with the data type of its value, and lets a
 * derived type inherit the property. The constructor requires a value type and keeps it as
 * ValueType. AsInherited returns a private Inherited wrapper that reports the inheriting type as
 * its reflected type. The wrapper copies the declaring type, member type, value type and name from
 * the original. Attributes, children, references and value access on the wrapper are all forwarded
 * to the original member. The wrapper also exposes the original's BaseInstanceState when that
 * member is a container of one.
 */
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public abstract class OpcNodePropertyInfo : OpcNodeMemberInfo
    {
        internal OpcNodePropertyInfo(OpcNodeTypeInfo reflectedType, OpcNodeTypeInfo declaringType, OpcNodeTypeInfo memberType, OpcDataTypeInfo valueType, OpcName name)
            : base(reflectedType, declaringType, memberType, name)
        {
            Guard.IsNotNull(valueType, nameof(valueType));
            ValueType = valueType;
        }

        public OpcDataTypeInfo ValueType { get; }

        /// <summary>
        /// Each call makes a fresh wrapper; the original member is not modified.
        /// </summary>
        internal override OpcNodeMemberInfo AsInherited(OpcNodeTypeInfo reflectedType)
        {
            return new Inherited(this, reflectedType);
        }

        private class Inherited : OpcNodePropertyInfo, IOpcContainer<BaseInstanceState>, IOpcContainer
        {
            #region Private Fields

            /// <summary>
            /// The original member. GetValue and SetValue on the wrapper go through it, so a value
            /// set through the wrapper is set by the original member.
            /// </summary>
            private readonly OpcNodePropertyInfo baseMember;

            #endregion Private Fields

            #region Internal Constructors

            /// <summary>
            /// The null-conditional arguments avoid dereferencing a null baseMember while the
            /// base-constructor arguments are built. The Guard call afterwards checks it.
            /// </summary>
            internal Inherited(OpcNodePropertyInfo baseMember, OpcNodeTypeInfo reflectedType)
                : base(reflectedType, baseMember?.DeclaringType, baseMember?.MemberType, baseMember?.ValueType, baseMember?.Name)
            {
                Guard.IsNotNull(baseMember, nameof(baseMember));
                this.baseMember = baseMember;
            }

            #endregion Internal Constructors

            #region Private Properties

            /// <summary>
            /// Yields null, instead of throwing on a cast, when the original member does not
            /// implement IOpcContainer&lt;BaseInstanceState&gt;.
            /// </summary>
            BaseInstanceState IOpcContainer<BaseInstanceState>.Content
            {
                get => (this.baseMember as IOpcContainer<BaseInstanceState>)?.Content;
            }

            /// <summary>
            /// Routes the untyped Content through the typed implementation, so both return the same
            /// object.
            /// </summary>
            object IOpcContainer.Content
            {
                get => ((IOpcContainer<BaseInstanceState>)this).Content;
            }

            #endregion Private Properties

            #region Public Properties

            public override OpcNodeCategory Category { get => this.baseMember.Category; }

            public override OpcText DisplayName { get => this.baseMember.DisplayName; }

            public override OpcText Description { get => this.baseMember.Description; }

            public override string Documentation { get => this.baseMember.Documentation; }

            public override OpcNodeId Id { get => this.baseMember.Id; }

            public override bool IsOptional { get => this.baseMember.IsOptional; }

            public override IOpcNodeInfo Parent { get => this.baseMember.Parent; }

            public override OpcModellingRule? Rule { get => this.baseMember.Rule; }

            public override string SymbolicName { get => this.baseMember.SymbolicName; }

            public override OpcAttributeWriteAccess UserWriteAccess { get => this.baseMember.UserWriteAccess; }

            public override OpcAttributeWriteAccess WriteAccess { get => this.baseMember.WriteAccess; }

            #endregion Public Properties

            #region Public Methods

            public override object AttributeValue(OpcAttribute attribute)
            {
                return this.baseMember.AttributeValue(attribute);
            }

            public override T AttributeValue<T>(OpcAttribute attribute)
            {
                return this.baseMember.AttributeValue<T>(attribute);
            }

            public override IOpcNodeInfo Child(string name)
            {
                return this.baseMember.Child(name);
            }

            public override IOpcNodeInfo Child(OpcName name)
            {
                return this.baseMember.Child(name);
            }

            public override IOpcNodeInfo Child(OpcNamePath namePath)
            {
                return this.baseMember.Child(namePath);
            }

            public override IEnumerable<IOpcNodeInfo> Children()
            {
                return this.baseMember.Children();
            }

            public override object GetValue(object instance)
            {
                return this.baseMember.GetValue(instance);
            }

            public override IEnumerable<OpcReference> References()
            {
                return this.baseMember.References();
            }

            /// <summary>
            /// Forwarded to the original member; the wrapper adds no checks of its own on instance
            /// or value.
            /// </summary>
            public override void SetValue(object instance, object value)
            {
                this.baseMember.SetValue(instance, value);
            }

            #endregion Public Methods
        }
    }
}
