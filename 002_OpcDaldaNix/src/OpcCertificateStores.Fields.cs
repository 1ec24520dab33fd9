namespace Opc.DaldaNix
{
    public partial class OpcCertificateStores
    {
        #region Private Fields

        // The store infos last handed out by the store properties; each is made again when the
        // configured store changes.
        private OpcCertificateStoreInfo applicationStore;
        private OpcCertificateStoreInfo rejectedStore;
        private OpcCertificateStoreInfo trustedIssuerStore;
        private OpcCertificateStoreInfo trustedPeerStore;

        #endregion
    }
}
