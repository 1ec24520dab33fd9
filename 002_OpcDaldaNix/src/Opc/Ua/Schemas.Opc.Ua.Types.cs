using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Opc.Ua
{
    #region UserManagementDataTypeCollection Class
    #if (!OPCUA_EXCLUDE_UserManagementDataType)
    /// <summary>
    /// A collection of UserManagementDataType objects.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    [CollectionDataContract(Name = "ListOfUserManagementDataType", Namespace = Namespaces.OpcUaXsd, ItemName = "UserManagementDataType")]
    public partial class UserManagementDataTypeCollection : List<UserManagementDataType>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public UserManagementDataTypeCollection()
        {
        }
        
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public UserManagementDataTypeCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public UserManagementDataTypeCollection(IEnumerable<UserManagementDataType> collection) : base(collection)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator UserManagementDataTypeCollection(UserManagementDataType[] values)
        {
            if (values != null)
            {
                return new UserManagementDataTypeCollection(values);
            }

            return new UserManagementDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator UserManagementDataType[](UserManagementDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            return (UserManagementDataTypeCollection)this.MemberwiseClone();
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public new object MemberwiseClone()
        {
            UserManagementDataTypeCollection clone = new UserManagementDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((UserManagementDataType)Utils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region AlarmMask Enumeration
    #if (!OPCUA_EXCLUDE_AlarmMask)
    /// <summary>
    /// The alarm states that can be selected by a mask.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    [Flags]
    public enum AlarmMask : ushort
    {
        /// <remarks />
        [EnumMember(Value = "None_0")]
        None = 0,

        /// <remarks />
        [EnumMember(Value = "Active_1")]
        Active = 1,

        /// <remarks />
        [EnumMember(Value = "Unacknowledged_2")]
        Unacknowledged = 2,

        /// <remarks />
        [EnumMember(Value = "Unconfirmed_4")]
        Unconfirmed = 4,
    }
    #endif
    #endregion
}
