namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the context under which client communication under an
    /// impersonated server connection is being performed.
    /// </summary>
    public class OpcDefaultImpersonationContext : OpcImpersonationContext
    {
        /// <summary>
        /// Internal constructor, so only the library creates the default context.
        /// </summary>
        internal OpcDefaultImpersonationContext()
        {
        }

        /// <summary>
        /// An undo operation is not supported in the default context.
        /// </summary>
        public override void Undo()
        {
        }
    }
}
