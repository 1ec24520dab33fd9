/*
 * Models an object member of a node type on top of an SDK BaseInstanceState, in the shape of
 * OpcNodeObjectInfo. Construction wraps the state once via OpcNode.WrapNodeState, and the wrapper
 * then serves category, names, ids, access levels, attributes, children and references. Whether
 * the object is optional, and its rule, are decided from the state's own ModellingRuleId. The
 * parent is wrapped on demand, and reading or writing it on an instance is handed to
 * OpcNodeMemberInfo.
 */
using Opc.Ua;
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    internal class OpcUaNodeObjectInfo : OpcNodeObjectInfo, IOpcContainer<BaseInstanceState>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly BaseInstanceState content;
        private readonly IOpcNodeInfo node;
        /// <summary>
        /// Cached wrapper of the state's parent, created by the Parent getter.
        /// </summary>
        private IOpcNodeInfo parentNode;

        public OpcUaNodeObjectInfo(BaseInstanceState content, OpcNodeTypeInfo reflectedType, OpcNodeTypeInfo declaringType, OpcNodeTypeInfo memberType, OpcName name)
            : base(reflectedType, declaringType, memberType, name)
        {
            // Validated first, because the wrapper built next and the members below all use
            // content.
            content.ExpectNotNull(nameof(content));
            this.content = content;
            this.node = OpcNode.WrapNodeState(content);
        }

        public override OpcNodeCategory Category => this.node.Category;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        BaseInstanceState IOpcContainer<BaseInstanceState>.Content => this.content;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => this.content;
        public override OpcText Description => this.node.Description;
        public override OpcText DisplayName => this.node.DisplayName;
        /// <summary>
        /// Yields null if the wrapped node has no description, else the description text.
        /// </summary>
        public override string Documentation => this.node.Description?.Value;
        public override OpcNodeId Id => this.node.Id;
        /// <summary>
        /// A null ModellingRuleId compares unequal here, so the result is false; only the Optional
        /// rule id returns true.
        /// </summary>
        public override bool IsOptional => Equals(this.content.ModellingRuleId, Opc.Ua.ObjectIds.ModellingRule_Optional);

        /// <summary>
        /// The parent is wrapped and stored only when the state has one. For a parentless object,
        /// each read checks again and returns null.
        /// </summary>
        public override IOpcNodeInfo Parent
        {
            get
            {
                if (this.parentNode == null)
                {
                    var parent = this.content.Parent;

                    if (parent != null)
                        this.parentNode = OpcNode.WrapNodeState(parent);
                }

                return this.parentNode;
            }
        }

        /// <summary>
        /// Looks up the rule for ModellingRuleId in OpcModellingRules; the return type allows null.
        /// </summary>
        public override OpcModellingRule? Rule => OpcModellingRules.GetModellingRule(this.content.ModellingRuleId);
        public override string SymbolicName => this.node.SymbolicName;
        public override OpcAttributeWriteAccess UserWriteAccess => this.node.UserWriteAccess;
        public override OpcAttributeWriteAccess WriteAccess => this.node.WriteAccess;

        public override object AttributeValue(OpcAttribute attribute)
            => this.node.AttributeValue(attribute);

        public override T AttributeValue<T>(OpcAttribute attribute)
            => this.node.AttributeValue<T>(attribute);

        public override IOpcNodeInfo Child(string name)
            => this.node.Child(name);

        public override IOpcNodeInfo Child(OpcName name)
            => this.node.Child(name);

        public override IOpcNodeInfo Child(OpcNamePath namePath)
            => this.node.Child(namePath);

        public override IEnumerable<IOpcNodeInfo> Children()
            => this.node.Children();

        /// <summary>
        /// Value access targets the given instance through OpcNodeMemberInfo rather than the
        /// underlying state.
        /// </summary>
        public override object GetValue(object instance)
            => OpcNodeMemberInfo.GetInstanceValue(this, instance);
        public override IEnumerable<OpcReference> References()
            => this.node.References();

        public override void SetValue(object instance, object value)
            => OpcNodeMemberInfo.SetInstanceValue(this, instance, value);
    }
}
