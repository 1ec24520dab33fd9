/*
 * Describes one reflected member as a Variable-category node property by wrapping an
 * OpcReflectedNodeTypeMember. The constructor gives the base the reflected, declaring, member and
 * value types and the name, and keeps the member. Documentation, IsOptional, GetValue, SetValue
 * and References are answered by that member, and all other attribute, identity and child
 * accessors throw NotSupportedException.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    internal class OpcReflectedNodePropertyInfo
        : OpcNodePropertyInfo
    {
        /// <summary>
        /// Holds the member behind every forwarded call; it is hidden from the debugger's view and
        /// exposed in the assembly through Member.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcReflectedNodeTypeMember member;

        public OpcReflectedNodePropertyInfo(OpcReflectedNodeTypeMember member, OpcNodeTypeInfo reflectedType, OpcNodeTypeInfo declaringType, OpcNodeTypeInfo memberType, OpcDataTypeInfo valueType, OpcName name)
            : base(reflectedType, declaringType, memberType, valueType, name)
        {
            // Rejected here because each forwarded member uses the field without a further null
            // check; the base constructor has already run.
            if (member == null)
                throw new System.ArgumentNullException(nameof(member));

            this.member = member;
        }

        /// <summary>
        /// The field info also reports Variable, so a property is recognised by its
        /// OpcNodePropertyInfo base, not by this category.
        /// </summary>
        public override OpcNodeCategory Category => OpcNodeCategory.Variable;

        /// <summary>
        /// This member throws on any read, and so do DisplayName, Id, Parent, Rule, SymbolicName
        /// and both write-access properties.
        /// </summary>
        public override OpcText Description => throw new System.NotSupportedException();

        public override OpcText DisplayName => throw new System.NotSupportedException();

        public override string Documentation => this.member.Description;

        public override OpcNodeId Id => throw new System.NotSupportedException();

        public override bool IsOptional => this.member.IsOptional;

        public override IOpcNodeInfo Parent => throw new System.NotSupportedException();

        public override OpcModellingRule? Rule => throw new System.NotSupportedException();

        public override string SymbolicName => throw new System.NotSupportedException();

        public override OpcAttributeWriteAccess UserWriteAccess => throw new System.NotSupportedException();

        public override OpcAttributeWriteAccess WriteAccess => throw new System.NotSupportedException();

        internal OpcReflectedNodeTypeMember Member => this.member;

        public override object AttributeValue(OpcAttribute attribute)
        {
            throw new System.NotSupportedException();
        }

        public override T AttributeValue<T>(OpcAttribute attribute)
        {
            throw new System.NotSupportedException();
        }

        public override IOpcNodeInfo Child(string name)
        {
            throw new System.NotSupportedException();
        }

        public override IOpcNodeInfo Child(OpcName name)
        {
            throw new System.NotSupportedException();
        }

        public override IOpcNodeInfo Child(OpcNamePath namePath)
        {
            throw new System.NotSupportedException();
        }

        public override IEnumerable<IOpcNodeInfo> Children()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Reads, writes and references are delegated to the member as-is, and the instance is
        /// passed on without conversion.
        /// </summary>
        public override object GetValue(object instance)
        {
            return this.member.GetValue(instance);
        }

        public override IEnumerable<OpcReference> References()
        {
            return this.member.References();
        }

        public override void SetValue(object instance, object value)
        {
            this.member.SetValue(instance, value);
        }
    }
}
