using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// The subscription manager of an <see cref="OpcServer"/>; it is made while the server
    /// instance starts, so the instance data and configuration exist.
    /// </summary>
    internal class OpcSubscriptionManager : SubscriptionManager
    {
        public OpcSubscriptionManager(OpcServer owner)
            : base(owner.Instance.InternalData, owner.Instance.InternalConfiguration)
        {
            this.Owner = owner;
        }

        public OpcServer Owner { get; }
    }
}
