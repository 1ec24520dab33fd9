namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different kinds of message
    /// level security implementations.
    /// </summary>
    public enum OpcSecurityMode
    {
        /// <summary>
        /// Specifies that message security is disabled and invalid.
        /// </summary>
        Invalid = 0,

        /// <summary>
        /// Specifies that message security is disabled.
        /// </summary>
        None = 1,

        /// <summary>
        /// Specifies that message are signed.
        /// </summary>
        Sign = 2,

        /// <summary>
        /// Specifies that messages are signed and encrypted.
        /// </summary>
        SignAndEncrypt = 3
    }
}
