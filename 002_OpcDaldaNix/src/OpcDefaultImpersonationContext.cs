namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides impersonation functionality for OPC DaldaNix applications that undo
    /// the impersonation.
    /// </summary>
    /// <seealso cref="OpcImpersonationContext" />
    public class OpcDefaultImpersonationContext : OpcImpersonationContext
    {
        /// <summary>
        /// The internal constructor means instances can only be created inside the library. Undo
        /// does nothing, because no impersonation is in effect to revert.
        /// </summary>
        internal OpcDefaultImpersonationContext()
        {
        }

        /// <summary>
        /// Undoes the impersonation.
        /// </summary>
        public override void Undo()
        {
        }
    }
}
