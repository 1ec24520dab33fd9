/*
 * Exposes an object member of an OPC UA node type, backed by an SDK BaseInstanceState, through the
 * library's node member model. At construction, the state is wrapped once in a light node. Names,
 * access levels, attributes, children and references are then read through that wrapper, while
 * modelling rule, optional flag and parent come from the state directly. Getting and setting the
 * member's value on an instance is delegated to the shared OpcNodeMemberInfo helpers, passing this
 * member.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Provides information about a OPC UA object node.
    /// </summary>
    internal class OpcUaNodeObjectInfo
        : OpcNodeObjectInfo,
          IOpcContainer<BaseInstanceState>,
          IOpcContainer
    {
        #region Data Members
        /// <summary>
        /// Source state, consulted for modelling rule and parent and exposed via both IOpcContainer
        /// views.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly BaseInstanceState content;
        /// <summary>
        /// Light node made from content in the constructor; the forwarding members below use it.
        /// </summary>
        private readonly IOpcNodeInfo node;
        /// <summary>
        /// Wrapper for the state's parent, built on demand by Parent.
        /// </summary>
        private IOpcNodeInfo parentNode;
        #endregion

        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUaNodeObjectInfo"/> class.
        /// </summary>
        public OpcUaNodeObjectInfo(BaseInstanceState content, OpcNodeTypeInfo reflectedType, OpcNodeTypeInfo declaringType, OpcNodeTypeInfo memberType, OpcName name)
            : base(reflectedType, declaringType, memberType, name)
        {
            Validate.ArgumentNotNull(content, nameof(content), false);
            this.content = content;
            this.node = OpcNodeLight.Create(content);
        }

        #endregion

        #region Properties
        #region Public

        #region Overrides of OpcNodeInfo

        public override OpcNodeCategory Category => node.Category;

        #endregion

        #endregion
        #region Private

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        BaseInstanceState IOpcContainer<BaseInstanceState>.Content => content;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => content;

        #endregion

        #endregion
        #region Methods
        #region Instance

        #region Public

        #region Overrides of OpcNodeInfo

        public override OpcText Description => node.Description;

        public override OpcText DisplayName => node.DisplayName;

        /// <summary>
        /// Text of the description, or null when there is none.
        /// </summary>
        public override string Documentation => (node.Description as OpcText)?.Value;

        public override OpcNodeId Id => node.Id;

        /// <summary>
        /// Only the Optional modelling rule makes this true; a missing or different rule gives
        /// false.
        /// </summary>
        public override bool IsOptional => content.ModellingRuleId == ObjectIds.ModellingRule_Optional;

        public override IOpcNodeInfo Parent
        {
            get
            {
                // A parentless state leaves the cache null, so each later read looks at the state
                // again.
                if (parentNode == null)
                {
                    var parent = content.Parent;

                    if (parent != null)
                        parentNode = OpcNodeLight.Create(parent);
                }
                return parentNode;
            }
        }

        /// <summary>
        /// Converts the modelling rule id into the library's rule value; the result is nullable.
        /// </summary>
        public override OpcModellingRule? Rule => OpcModellingRules.GetModellingRule(content.ModellingRuleId);

        public override string SymbolicName => node.SymbolicName;

        public override OpcAttributeWriteAccess UserWriteAccess => node.UserWriteAccess;

        public override OpcAttributeWriteAccess WriteAccess => node.WriteAccess;

        public override object AttributeValue(OpcAttribute attribute)
        {
            return node.AttributeValue(attribute);
        }

        public override T AttributeValue<T>(OpcAttribute attribute)
        {
            return node.AttributeValue<T>(attribute);
        }

        public override IOpcNodeInfo Child(string name)
        {
            return node.Child(name);
        }

        public override IOpcNodeInfo Child(OpcName name)
        {
            return node.Child(name);
        }

        public override IOpcNodeInfo Child(OpcNamePath namePath)
        {
            return node.Child(namePath);
        }

        public override IEnumerable<IOpcNodeInfo> Children()
        {
            return node.Children();
        }

        /// <summary>
        /// Value reads and writes both hand this member and the instance to OpcNodeMemberInfo.
        /// </summary>
        public override object GetValue(object instance)
        {
            return OpcNodeMemberInfo.GetInstanceValue(this, instance);
        }

        public override IEnumerable<OpcReference> References()
        {
            return node.References();
        }

        public override void SetValue(object instance, object value)
        {
            OpcNodeMemberInfo.SetInstanceValue(this, instance, value);
        }

        #endregion

        #endregion
        #endregion
        #endregion
    }
}
