namespace Opc.DaldaNix.Server
{
    public partial class OpcServer
    {
        #region Private Fields

        private OpcOperationLimits operationLimits;
        private OpcAuthenticationLimits authenticationLimits;

        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets the limits of the operations per service call.
        /// </summary>
        internal OpcOperationLimits OperationLimits =>
            this.operationLimits ?? (this.operationLimits = new OpcOperationLimits(this));

        /// <summary>
        /// Gets the limits of the authentication attempts.
        /// </summary>
        internal OpcAuthenticationLimits AuthenticationLimits =>
            this.authenticationLimits ?? (this.authenticationLimits = new OpcAuthenticationLimits(this));

        #endregion
    }
}
