/*
 * Resolves the directory path of one Environment.SpecialFolder value and returns it only when that
 * directory exists and is writable. Otherwise it reports why through ReportFailed and returns
 * null.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("SpecialFolder-Probing, Folder = {Folder}")]
    public class OpcSpecialFolderPathProbing : OpcPathProbing
    {
        private readonly Environment.SpecialFolder _folder;

        public OpcSpecialFolderPathProbing(Environment.SpecialFolder folder)
        {
            // Enum.IsDefined rejects integers cast to the enum that match no member, so
            // EvaluateCore only passes defined values to GetFolderPath.
            if (!Enum.IsDefined(typeof(Environment.SpecialFolder), folder))
                throw new ArgumentException("The enum value is not defined.", nameof(folder));

            _folder = folder;
        }

        public Environment.SpecialFolder Folder
        {
            get { return _folder; }
        }

        protected override string EvaluateCore()
        {
            string path = null;

            try
            {
                path = Environment.GetFolderPath(Folder);
            }
            catch (Exception ex)
            {
                ReportFailed(ex, "Failed to evaluate special folder path '{0}'.", Folder);
            }

            // If GetFolderPath threw, path is still null and Directory.Exists(null) returns false,
            // so that case also ends in the does-not-exist report and a null result.
            if (Directory.Exists(path))
            {
                if (!DirectoryUtilities.IsDirectoryWritable(path, false))
                {
                    // An existing folder that cannot be written to also yields null.
                    ReportFailed("Special folder '{0}' ({1}) is not writable.", Folder, path);
                    path = null;
                }
            }
            else
            {
                ReportFailed("Special folder '{0}' ({1}) does not exist.", Folder, path);
                path = null;
            }

            return path;
        }
    }
}
