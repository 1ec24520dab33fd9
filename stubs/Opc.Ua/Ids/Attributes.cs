// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System.Reflection;

namespace Opc.Ua
{
    /// <summary>The attribute ids (OPC UA Part 6, A.1) and what each attribute holds.</summary>
    public static partial class Attributes
    {
        public const uint NodeId = 1;
        public const uint NodeClass = 2;
        public const uint BrowseName = 3;
        public const uint DisplayName = 4;
        public const uint Description = 5;
        public const uint WriteMask = 6;
        public const uint UserWriteMask = 7;
        public const uint IsAbstract = 8;
        public const uint Symmetric = 9;
        public const uint InverseName = 10;
        public const uint ContainsNoLoops = 11;
        public const uint EventNotifier = 12;
        public const uint Value = 13;
        public const uint DataType = 14;
        public const uint ValueRank = 15;
        public const uint ArrayDimensions = 16;
        public const uint AccessLevel = 17;
        public const uint UserAccessLevel = 18;
        public const uint MinimumSamplingInterval = 19;
        public const uint Historizing = 20;
        public const uint Executable = 21;
        public const uint UserExecutable = 22;
        public const uint DataTypeDefinition = 23;
        public const uint RolePermissions = 24;
        public const uint UserRolePermissions = 25;
        public const uint AccessRestrictions = 26;
        public const uint AccessLevelEx = 27;

        /// <summary>All attribute ids, in order.</summary>
        public static uint[] GetIdentifiers()
        {
            var ids = new uint[AccessLevelEx];
            for (uint i = 0; i < ids.Length; i++) ids[i] = i + 1;
            return ids;
        }

        /// <summary>The name of the attribute; empty when the id is not valid.</summary>
        public static string GetBrowseName(uint identifier)
        {
            foreach (FieldInfo field in typeof(Attributes).GetFields(BindingFlags.Public | BindingFlags.Static))
                if (field.IsLiteral && (uint)field.GetValue(null) == identifier) return field.Name;
            return string.Empty;
        }

        /// <summary>The data type of the attribute.</summary>
        public static NodeId GetDataTypeId(uint attributeId)
        {
            switch (attributeId)
            {
                case NodeId: case DataType: return DataTypeIds.NodeId;
                case NodeClass: return new NodeId(257u);
                case BrowseName: return DataTypeIds.QualifiedName;
                case DisplayName: case Description: case InverseName: return DataTypeIds.LocalizedText;
                case WriteMask: case UserWriteMask: case ArrayDimensions: case AccessLevelEx: return DataTypeIds.UInt32;
                case IsAbstract: case Symmetric: case ContainsNoLoops: case Historizing: case Executable: case UserExecutable: return DataTypeIds.Boolean;
                case EventNotifier: case AccessLevel: case UserAccessLevel: return DataTypeIds.Byte;
                case Value: return DataTypeIds.BaseDataType;
                case ValueRank: return DataTypeIds.Int32;
                case MinimumSamplingInterval: return DataTypeIds.Duration;
                case DataTypeDefinition: return DataTypeIds.Structure;
                case RolePermissions: case UserRolePermissions: return new NodeId(96u);
                case AccessRestrictions: return DataTypeIds.UInt16;
                default: return null;
            }
        }

        /// <summary>The built-in type of the attribute's value.</summary>
        public static BuiltInType GetBuiltInType(uint attributeId)
        {
            switch (attributeId)
            {
                case NodeClass: return BuiltInType.Int32;
                case Value: return BuiltInType.Variant;
                case MinimumSamplingInterval: return BuiltInType.Double;
                case DataTypeDefinition: case RolePermissions: case UserRolePermissions: return BuiltInType.ExtensionObject;
                default: return TypeInfo.GetBuiltInType(GetDataTypeId(attributeId));
            }
        }

        /// <summary>The value rank of the attribute.</summary>
        public static int GetValueRank(uint attributeId)
        {
            switch (attributeId)
            {
                case Value: return ValueRanks.Any;
                case ArrayDimensions: case RolePermissions: case UserRolePermissions: return ValueRanks.OneDimension;
                default: return ValueRanks.Scalar;
            }
        }

        /// <summary>The bit of the attribute in the write masks (0 for attributes that cannot be written).</summary>
        public static uint GetMask(uint attributeId)
        {
            switch (attributeId)
            {
                case AccessLevel: return (uint)AttributeWriteMask.AccessLevel;
                case ArrayDimensions: return (uint)AttributeWriteMask.ArrayDimensions;
                case BrowseName: return (uint)AttributeWriteMask.BrowseName;
                case ContainsNoLoops: return (uint)AttributeWriteMask.ContainsNoLoops;
                case DataType: return (uint)AttributeWriteMask.DataType;
                case Description: return (uint)AttributeWriteMask.Description;
                case DisplayName: return (uint)AttributeWriteMask.DisplayName;
                case EventNotifier: return (uint)AttributeWriteMask.EventNotifier;
                case Executable: return (uint)AttributeWriteMask.Executable;
                case Historizing: return (uint)AttributeWriteMask.Historizing;
                case InverseName: return (uint)AttributeWriteMask.InverseName;
                case IsAbstract: return (uint)AttributeWriteMask.IsAbstract;
                case MinimumSamplingInterval: return (uint)AttributeWriteMask.MinimumSamplingInterval;
                case NodeClass: return (uint)AttributeWriteMask.NodeClass;
                case NodeId: return (uint)AttributeWriteMask.NodeId;
                case Symmetric: return (uint)AttributeWriteMask.Symmetric;
                case UserAccessLevel: return (uint)AttributeWriteMask.UserAccessLevel;
                case UserExecutable: return (uint)AttributeWriteMask.UserExecutable;
                case UserWriteMask: return (uint)AttributeWriteMask.UserWriteMask;
                case ValueRank: return (uint)AttributeWriteMask.ValueRank;
                case WriteMask: return (uint)AttributeWriteMask.WriteMask;
                case Value: return (uint)AttributeWriteMask.ValueForVariableType;
                case DataTypeDefinition: return (uint)AttributeWriteMask.DataTypeDefinition;
                case RolePermissions: return (uint)AttributeWriteMask.RolePermissions;
                case AccessRestrictions: return (uint)AttributeWriteMask.AccessRestrictions;
                case AccessLevelEx: return (uint)AttributeWriteMask.AccessLevelEx;
                default: return 0;
            }
        }
    }
}
