/*
 * Describes an object member of a node type and lets a derived type inherit it. AsInherited wraps
 * the member in a private Inherited object. The wrapper takes the new reflected type but copies
 * the declaring type, member type and name from the original. Every other property and method of
 * the wrapper reads through to the wrapped member. The wrapper therefore stays in step with the
 * original and holds no state of its own besides that one reference.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    public abstract class OpcNodeObjectInfo : OpcNodeMemberInfo
    {
        internal OpcNodeObjectInfo(OpcNodeTypeInfo reflectedType, OpcNodeTypeInfo declaringType, OpcNodeTypeInfo memberType, OpcName name)
            : base(reflectedType, declaringType, memberType, name)
        {
        }

        /// <summary>
        /// Called with the type that inherits the member. It returns a new wrapper on every call
        /// and leaves this instance unchanged.
        /// </summary>
        internal override OpcNodeMemberInfo AsInherited(OpcNodeTypeInfo reflectedType)
        {
            return new Inherited(this, reflectedType);
        }

        private class Inherited : OpcNodeObjectInfo
        {
            #region Private Fields

            /// <summary>
            /// The member being inherited; all the overridden properties and methods below forward
            /// to it. Wrapping an already inherited member adds one more link to the forwarding
            /// chain.
            /// </summary>
            private readonly OpcNodeObjectInfo baseMember;

            #endregion Private Fields

            #region Internal Constructors

            /// <summary>
            /// The ?. operators keep the base-constructor arguments from dereferencing a null
            /// baseMember. The null then reaches the Guard call in the body instead of causing a
            /// NullReferenceException.
            /// </summary>
            internal Inherited(OpcNodeObjectInfo baseMember, OpcNodeTypeInfo reflectedType)
                : base(reflectedType, baseMember?.DeclaringType, baseMember?.MemberType, baseMember?.Name)
            {
                Guard.IsNotNull(baseMember, nameof(baseMember));
                this.baseMember = baseMember;
            }

            #endregion Internal Constructors

            #region Public Properties

            public override OpcNodeCategory Category { get => this.baseMember.Category; }

            public override OpcText Description { get => this.baseMember.Description; }

            public override OpcText DisplayName { get => this.baseMember.DisplayName; }

            public override string Documentation { get => this.baseMember.Documentation; }

            public override bool IsOptional { get => this.baseMember.IsOptional; }

            public override OpcNodeId Id { get => this.baseMember.Id; }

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

            public override IEnumerable<OpcReference> References()
            {
                return this.baseMember.References();
            }

            #endregion Public Methods
        }
    }
}
