/*
 * Resource manager built on the owning server's internal data and configuration.
 */
namespace Opc.DaldaNix.Server
{
    internal class OpcResourceManager : Opc.Ua.Server.ResourceManager
    {
        public OpcResourceManager(OpcServer owner) : base(owner.Instance.InternalData,
                                                          owner.Instance.InternalConfiguration)
        {
            this.Owner = owner;
            // Owner must be assigned first because this line reads it; resources queued in
            // Globalization are handed to this manager.
            Owner.Globalization.FlushPendingResources(this);
        }

        public OpcServer Owner { get; }
    }
}
