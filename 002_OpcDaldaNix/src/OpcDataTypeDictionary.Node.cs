namespace Opc.DaldaNix
{
    public abstract partial class OpcDataTypeDictionary
    {
        #region Methods

        /// <summary>
        /// Gets a value indicating whether the dictionary needs a node in the address space: every
        /// dictionary that is not empty does.
        /// </summary>
        internal bool IsNodeRequired()
        {
            return !this.IsEmpty;
        }

        #endregion
    }
}
