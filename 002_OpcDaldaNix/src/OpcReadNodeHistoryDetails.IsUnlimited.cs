namespace Opc.DaldaNix
{
    public abstract partial class OpcReadNodeHistoryDetails
    {
        /// <summary>
        /// Gets whether no number of values per node is set, so a page is not limited to one.
        /// </summary>
        internal bool IsUnlimited
        {
            get { return this.NumberOfValues == 0; }
        }
    }
}
