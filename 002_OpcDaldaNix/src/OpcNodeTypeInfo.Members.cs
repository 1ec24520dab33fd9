using System;
using System.Linq;

namespace Opc.DaldaNix
{
    public abstract partial class OpcNodeTypeInfo
    {
        #region Properties

        IOpcNodeTypeInfo IOpcNodeTypeInfo.BaseType => this.BaseType;

        /// <summary>
        /// Gets whether the type describes object nodes.
        /// </summary>
        public virtual bool IsObject => this.Category == OpcNodeCategory.ObjectType;

        /// <summary>
        /// Gets whether the type is one of the types the OPC UA specification defines.
        /// </summary>
        public virtual bool IsSystemType => false;

        /// <summary>
        /// Gets whether the type describes variable nodes.
        /// </summary>
        public virtual bool IsVariable => this.Category == OpcNodeCategory.VariableType;

        internal virtual bool IsPublished => false;

        #endregion

        #region Methods

        /// <summary>
        /// Produces a placeholder type for methods declared without a type definition.
        /// </summary>
        internal static OpcNodeTypeInfo CreateMethod(OpcNodeTypeSystem typeSystem)
        {
            return new MethodTypeInfo(typeSystem);
        }

        /// <summary>
        /// Returns the member with the given name, or null when the type has none of that name.
        /// </summary>
        public OpcNodeMemberInfo GetMember(string name)
        {
            return this.GetMembers().FirstOrDefault(member => member.Name.Value == name);
        }

        IOpcNodeMemberInfo IOpcNodeTypeInfo.GetMember(string name) => this.GetMember(name);

        /// <summary>
        /// Returns the inherited members first, then the type's own ones.
        /// </summary>
        public OpcNodeMemberInfo[] GetMembers()
        {
            return this.GetMembersCore().ToArray();
        }

        IOpcNodeMemberInfo[] IOpcNodeTypeInfo.GetMembers() => this.GetMembers();

        #endregion

        private sealed class MethodTypeInfo : OpcNodeTypeInfo
        {
            public MethodTypeInfo(OpcNodeTypeSystem typeSystem) : base(typeSystem, OpcNodeId.Null, OpcName.Null)
            {
            }

            public override OpcNodeCategory Category => OpcNodeCategory.Method;
        }
    }
}
