/*
 * Describes a node type: its name, type id and backing .NET type, a base type for walking up the
 * hierarchy, whether it is an object or a variable, and its members and references.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    public interface IOpcNodeTypeInfo
    {
        #region Properties
        IOpcNodeTypeInfo BaseType { get; }

        Boolean IsObject { get; }

        Boolean IsSystemType { get; }

        Boolean IsVariable { get; }

        OpcName Name { get; }

        OpcNodeId TypeId { get; }

        Type UnderlyingType { get; }
        #endregion

        #region Public Methods
        IOpcNodeMemberInfo GetMember(String name);

        IOpcNodeMemberInfo[] GetMembers();

        IEnumerable<OpcReference> References();
        #endregion
    }
}
