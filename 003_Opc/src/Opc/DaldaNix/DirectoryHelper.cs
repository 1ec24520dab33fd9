/*
 * Checks whether a directory can be written to by creating a uniquely named test file opened with
 * DeleteOnClose, which removes the file when the stream closes. Results are cached per full path
 * in a dictionary shared by the whole process and safe for concurrent callers.
 */
using System;
using System.Collections.Concurrent;
using System.IO;

namespace Opc.DaldaNix
{
    internal static class DirectoryHelper
    {
        #region Private Fields

        /// <summary>
        /// Maps full directory paths to the last writability result stored for them.
        /// </summary>
        private static readonly ConcurrentDictionary<String,Boolean> writables;

        #endregion

        #region Constructors

        static DirectoryHelper()
        {
            writables = new ConcurrentDictionary<String, Boolean>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// When remember is false the check always runs and nothing is cached. When it is true a
        /// cached result is returned without touching the disk. Any exception, such as an invalid
        /// path or denied access, leaves can false. If GetFullPath itself fails, should stays false
        /// and nothing is cached.
        /// </summary>
        public static Boolean CanWriteDirectory(String path, Boolean remember = true)
        {
            Boolean should = false, can = false;
            try
            {
                path = System.IO.Path.GetFullPath(path);
                should = true;

                if (Directory.Exists(path))
                {
                    // should becomes false on a cache hit, so an existing entry is not
                    // overwritten. A missing directory skips this block and is cached as false.
                    if (!remember || (should = !writables.TryGetValue(path, out can)))
                    {
                        // create an empty file and immediately delete it again to prove that we are
                        // able to do so.
                        using (new FileStream(Path.Combine(path, Guid.NewGuid().ToString("N") + "_test.file"), FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 1024, FileOptions.DeleteOnClose))
                        {
                        }

                        can = true;
                    }
                }
            }
            catch
            {
            }

            if (remember & should)
            {
                // remember result for this directory.
                writables[path] = can;
            }

            return can;
        }

        #endregion
    }
}
