namespace Opc.DaldaNix.Server
{
    public partial class OpcServerBinding
    {
        /// <summary>
        /// Gets or sets a value indicating whether the endpoints bind their addresses exclusively.
        /// </summary>
        internal bool UseExclusiveAddress { get; set; }
    }
}
