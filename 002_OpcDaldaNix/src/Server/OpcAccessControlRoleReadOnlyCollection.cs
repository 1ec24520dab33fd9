namespace Opc.DaldaNix.Server
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Provides the base class for a generic read-only collection for OPC roles.
    /// </summary>
    public class OpcAccessControlRoleReadOnlyCollection : ReadOnlyCollection<OpcAccessControlRole>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAccessControlRoleReadOnlyCollection"/> class
        /// that is a read-only wrapper around the specified list.
        /// </summary>
        /// <param name="list">
        /// The <see cref="IList{OpcAccessControlRole}"/> to wrap.
        /// </param>
        public OpcAccessControlRoleReadOnlyCollection(IList<OpcAccessControlRole> list) : base(list)
        {
        }
    }
}
