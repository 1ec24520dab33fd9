namespace Opc.DaldaNix
{
    public abstract partial class OpcVariableNode
    {
        /// <summary>
        /// Rank, dimensions and value are taken from the type T; a node that was initialized and
        /// holds a value keeps them.
        /// </summary>
        private protected void InitializeVariableDefaults<T>()
        {
            if (!WasInitialized() || this.Value == null)
            {
                this.ArrayDimensions = OpcDataTypes.GetArrayDimensions<T>();
                this.ValueRank = OpcDataTypes.GetValueRank<T>();
                this.Value = OpcDataTypes.GetDefaultValue<T>();
            }
        }
    }
}
