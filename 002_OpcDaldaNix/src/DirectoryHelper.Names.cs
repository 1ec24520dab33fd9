// The directory checks stand under a second name in the callers; it points at DirectoryHelper.
global using PathValidator = Opc.DaldaNix.DirectoryHelper;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The names the callers give <see cref="DirectoryHelper.CanWriteDirectory"/>.
    /// </summary>
    static partial class DirectoryHelper
    {
        public static bool IsDirectoryWritable(string path, bool remember = true) => CanWriteDirectory(path, remember);

        public static bool Validate(string path, bool remember = true) => CanWriteDirectory(path, remember);
    }
}
