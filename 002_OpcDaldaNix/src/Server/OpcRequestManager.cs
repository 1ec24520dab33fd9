/*
 * Request manager built on the owning server's internal data, keeping the owner for later access.
 */
namespace Opc.DaldaNix.Server
{
    internal class OpcRequestManager : Opc.Ua.Server.RequestManager
    {
        private Server.OpcServer owner;

        public OpcRequestManager(OpcServer owner) : base(owner.Instance.InternalData)
        {
            this.owner = owner;
        }

        public OpcServer Owner => this.owner;
    }
}
