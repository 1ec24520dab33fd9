using Opc.DaldaNix.Classic;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents client interfaces.
    /// </summary>
    public class OpcClientInterfaces
    {
        private readonly OpcClassicDataAccessOptions dataAccess;

        internal OpcClientInterfaces()
        {
            this.dataAccess = new OpcClassicDataAccessOptions();
        }

        /// <summary>
        /// Gets the data access client interface options.
        /// </summary>
        public OpcClassicDataAccessOptions DataAccess => this.dataAccess;
    }
}
