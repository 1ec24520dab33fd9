using System.Linq;

using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// The master node manager of an <see cref="OpcServer"/>: it holds the stack managers of the
    /// server's node managers, which are initialized before it is made.
    /// </summary>
    internal class OpcMasterNodeManager : MasterNodeManager
    {
        public OpcMasterNodeManager(OpcServer owner)
            : base(owner.Instance.InternalData,
                   owner.Instance.InternalConfiguration,
                   null,
                   owner.NodeManagers.Select(manager => (INodeManager)manager.GetInternalManager()).Where(manager => manager != null).ToArray())
        {
            this.Owner = owner;
        }

        public OpcServer Owner { get; }
    }
}
