/*
 * Tests whether a directory accepts new files by creating a uniquely named temporary file that is
 * deleted on close. The answer can be cached per full path in a process-wide thread-safe
 * dictionary.
 */
using System;
using System.IO;
using System.Collections.Concurrent;

namespace Opc.DaldaNix
{
    static partial class DirectoryHelper
    {
        static readonly ConcurrentDictionary<string, bool> writables;

        static DirectoryHelper()
        {
            writables = new ConcurrentDictionary<string, bool>();
        }

        public static bool CanWriteDirectory(string path, bool remember = true)
        {
            bool accessGranted = false;
            bool value = false;
            try
            {
                path = Path.GetFullPath(path);
                accessGranted = true;
                if (Directory.Exists(path))
                {
                    // With remember set, a cached answer is returned without touching the disk,
                    // and accessGranted turns false so the entry is not rewritten.
                    if (!remember || (accessGranted = !writables.TryGetValue(path, out value)))
                    {
                        using (var stream = new FileStream(Path.Combine(path, Guid.NewGuid().ToString("N") + ".tmp"), FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 1024, FileOptions.DeleteOnClose))
                        {
                        }
                        value = true;
                    }
                }
            }
            catch { }
            // Once normalization succeeds, any fresh outcome is cached, including false for a
            // missing directory or a failed write.
            if (remember & accessGranted)
            {
                writables[path] = value;
            }

            return value;
        }
    }
}
