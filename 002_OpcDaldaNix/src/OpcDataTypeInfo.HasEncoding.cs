namespace Opc.DaldaNix
{
    public abstract partial class OpcDataTypeInfo
    {
        #region Internal Methods

        /// <summary>
        /// Returns whether the data type has an encoding of its dictionary's encoding type.
        /// </summary>
        internal bool HasEncoding()
        {
            return this.Encoding != null;
        }

        #endregion
    }
}
