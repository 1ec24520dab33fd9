namespace Opc.DaldaNix
{
    public partial class OpcArgument
    {
        /// <summary>
        /// Throws an <see cref="System.ArgumentNullException"/> when the value is null (the
        /// argument check its callers name after this class; see <see cref="Guard"/>).
        /// </summary>
        internal static void NotNull(object value, string name)
        {
            Guard.NotNull(value, name);
        }
    }
}
