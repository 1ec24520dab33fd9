/*
 * Describes a member of a node type: its declaring, member and reflected types, its modelling
 * rule, and getting or setting its value on an instance.
 */
using System;

namespace Opc.DaldaNix
{
    public interface IOpcNodeMemberInfo : IOpcNodeInfo, IOpcNodeModellingOrder
    {
        #region Properties

        IOpcNodeTypeInfo DeclaringType { get; }

        IOpcNodeTypeInfo MemberType { get; }

        IOpcNodeTypeInfo ReflectedType { get; }
        #endregion

        #region Public Methods

        Object GetValue(Object instance);

        void SetValue(Object instance, Object value);
        #endregion
    }
}
