namespace Opc.DaldaNix
{
    public sealed partial class OpcNodeTypeMemberAttribute
    {
        /// <summary>
        /// Gets or sets the name of the member within the node type; the name of the class member
        /// is used when none is set.
        /// </summary>
        public string Name { get; set; }
    }
}
