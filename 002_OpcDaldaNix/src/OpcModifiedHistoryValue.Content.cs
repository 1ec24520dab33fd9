using Opc.Ua;

namespace Opc.DaldaNix
{
    public partial class OpcModifiedHistoryValue
    {
        #region Internal Methods

        /// <summary>
        /// Gets the stack's modification info of this value.
        /// </summary>
        internal ModificationInfo GetContent()
        {
            return ((IOpcContainer<ModificationInfo>)this).Content;
        }

        #endregion
    }
}
