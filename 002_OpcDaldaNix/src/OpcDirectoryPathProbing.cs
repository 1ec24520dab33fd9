using System;
using System.Diagnostics;
using System.IO;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Provides directory probing which iterates over an existing file
    ///     system directory to load the required files.
    /// </summary>
    [DebuggerDisplay("Directory-Probing, Path = {Path}")]
    public class OpcDirectoryPathProbing : OpcPathProbing
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcDirectoryPathProbing"/> class
        ///     using the specified <see cref="string"/> as path.
        /// </summary>
        /// <param name="path">
        ///     A relative or absolute file system directory path.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="path"/> is <see langword="null"/>.
        /// </exception>
        public OpcDirectoryPathProbing(string path) {
            // A null path is refused at construction, so EvaluateCore can rely on Path being set.
            ArgumentValidator.NotNull(path, nameof(path));
            Path = path;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets the relative or absolute file system directory path.
        /// </summary>
        public string Path { get; }

        #endregion

        #region Protected Methods

        /// <summary>
        ///     Determines the file system path from a probed directory information.
        /// </summary>
        /// <returns>
        ///     A file system path to a directory or <see langword="null"/>, if the
        ///     directory does not exist or is rejected by the path validation.
        /// </returns>
        protected override string EvaluateCore() {
            string resolvedPath = null;

            try {
                // GetFullPath resolves relative paths against the current working directory and
                // throws on invalid characters or a bad format, so the failure is reported rather
                // than thrown.
                resolvedPath = System.IO.Path.GetFullPath(Path);
            }
            catch (Exception ex) {
                ReportFailed(ex, SR.PathProbingDirectoryRelativeResolvingFailedFormat, Path);
            }
            // When GetFullPath threw, resolvedPath stays null and Directory.Exists(null) returns
            // false, so the not-exists branch reports the original path as well.
            if (Directory.Exists(resolvedPath) == true) {
                // An existing directory is still rejected when path validation fails, so probing
                // never yields a directory the validator refuses.
                if (PathValidator.Validate(resolvedPath, false) == false) {
                    // The mapped message is only worth showing when resolution changed the text,
                    // for example a relative "certs" that became an absolute path.
                    if (resolvedPath == Path) {
                        ReportFailed(SR.PathProbingDirectoryExecutingAssemblyFormat, Path);
                    }
                    else {
                        ReportFailed(SR.PathProbingDirectoryExecutingAssemblyMappingFormat, Path, resolvedPath);
                    }
                    // Any rejection returns null so that callers see one failure value whatever
                    // the reason.
                    resolvedPath = null;
                }
            }
            else {
                // Equal strings mean the configured path was already absolute and fully resolved,
                // so the mapping adds nothing to the message.
                if (resolvedPath == Path) {
                    ReportFailed(SR.PathProbingDirectoryNotExistsFormat, Path);
                }
                else {
                    ReportFailed(SR.PathProbingDirectoryNotExistsMappingFormat, Path, resolvedPath);
                }
                resolvedPath = null;
            }
            return resolvedPath;
        }

        #endregion
    }
}
