/*
 * Describes a method member of a node type, adding no state beyond the member base. AsInherited
 * lets the same method be presented on another reflected type. The private Inherited class keeps
 * the original member's declaring type, member type and name but takes the new reflected type,
 * then forwards each node property and query to the original member. As a result, attributes,
 * children and references stay those of the method where it was declared.
 */
using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides information about a method in an OPC UA information
    /// model node type.
    /// </summary>
    public abstract class OpcNodeMethodInfo : OpcNodeMemberInfo
    {
        /// <summary>
        /// The internal constructor limits derivation to types within this assembly.
        /// </summary>
        internal OpcNodeMethodInfo(OpcNodeTypeInfo reflectedType, OpcNodeTypeInfo declaringType, OpcNodeTypeInfo memberType, OpcName name)
            : base(reflectedType, declaringType, memberType, name)
        {
        }

        #region OpcNodeMemberInfo Members

        internal override OpcNodeMemberInfo AsInherited(OpcNodeTypeInfo reflectedType)
        {
            // Each call builds a new wrapper. Wrapping an Inherited again adds another forwarding
            // layer, and the innermost original member still answers.
            return new Inherited(this, reflectedType);
        }

        /// <summary>
        /// GetValue and SetValue are not overridden, so on an inherited method they keep the base
        /// behaviour of throwing NotSupportedException.
        /// </summary>
        private class Inherited : OpcNodeMethodInfo
        {
            private readonly OpcNodeMethodInfo baseMember;

            internal Inherited(OpcNodeMethodInfo baseMember, OpcNodeTypeInfo reflectedType)
                : base(reflectedType, baseMember?.DeclaringType, baseMember?.MemberType, baseMember?.Name)
            {
                Guard.NotNull(baseMember, nameof(baseMember), false);

                this.baseMember = baseMember;
            }

            #region OpcNodeFieldMemberInfo Members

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
                // Documentation and IsOptional are get-only in the base and never assigned there.
                // Forwarding them makes the inherited member report the original's values instead
                // of defaults.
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

            public override string SymbolicName
            {
                get { return baseMember.SymbolicName; }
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

            public override IEnumerable<OpcReference> References()
            {
                return baseMember.References();
            }

            #endregion
        }

        #endregion
    }
}
