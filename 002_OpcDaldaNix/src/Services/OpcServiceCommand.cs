namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents base class that specifies a service command.
    /// </summary>
    public abstract class OpcServiceCommand
    {
        /// <summary>
        /// Common base for all service commands; it holds no state.
        /// </summary>
        protected OpcServiceCommand()
        {
        }
    }
}
