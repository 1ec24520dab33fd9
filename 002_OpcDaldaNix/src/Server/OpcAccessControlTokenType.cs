namespace Opc.DaldaNix.Server
{
    /// <summary>
    ///   Defines well-known token types.
    /// </summary>
    public enum OpcAccessControlTokenType
    {
        /// <summary>
        /// One entry per identity token wrapper kind a user can present.
        /// </summary>
        Anonymous,
        UserName,
        Certificate,
        IssuedToken
    }
}
