namespace Opc.DaldaNix
{
    public partial class OpcNode
    {
        #region IOpcNode Members

        /// <summary>
        /// The namespace index of the node's identifier, as the node manager groups its nodes by.
        /// </summary>
        int IOpcNode.NamespaceIndex
        {
            get { return this.Id.NamespaceIndex; }
        }

        #endregion
    }
}
