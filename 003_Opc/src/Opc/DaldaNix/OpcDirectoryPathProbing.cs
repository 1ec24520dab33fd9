using System;
using System.Diagnostics;
using System.IO;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Represents a directory path probing to check whether a path to a directory exists and
	///     is writable.
	/// </summary>
	[DebuggerDisplay("Directory-Probing, Path = {" + nameof(Path) + "}")]
	public class OpcDirectoryPathProbing : OpcPathProbing
	{
		/// <summary>
		/// Kept exactly as given. Any relative path is resolved only when the probe is evaluated,
		/// so the result depends on the current directory at that time.
		/// </summary>
		private readonly string path;

		/// <summary>
		///     Initializes a new instance of the <see cref="OpcDirectoryPathProbing"/> class
		///     with the directory.
		/// </summary>
		/// <param name="path">
		///     The path to the directory.
		/// </param>
		/// <exception cref="ArgumentException">
		///     <code>path</code> is empty.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		///     <code>path</code> is null.
		/// </exception>
		public OpcDirectoryPathProbing(string path)
		{
			// Empty and null are rejected up front, so EvaluateCore always has a non-empty string
			// to resolve.
			Guard.ThrowIfNullOrEmpty(path, nameof(path));

			this.path = path;
		}

		/// <summary>
		///     Gets the path to the directory.
		/// </summary>
		public string Path => this.path;

		/// <inheritdoc/>
		protected override string EvaluateCore()
		{
			// Returns the resolved absolute path on success and null on any failure.
			var absolutePath = (string)null;

			try
			{
				absolutePath = System.IO.Path.GetFullPath(Path);
			}
			catch (Exception exception)
			{
				// If the path cannot be resolved, absolutePath stays null. Directory.Exists(null)
				// returns false, so the method goes on to report "does not exist" as well.
				ReportFailed(exception, "Failed to evaluate full directory path '{0}'.", Path);
			}

			if (Directory.Exists(absolutePath))
			{
				var writable = DirectoryExtensions.IsWritable(absolutePath, false);
				if (!writable)
				{
					// The resolved path is shown only when it differs from the given one, so
					// messages for already-absolute paths do not repeat the same text.
					if (absolutePath == Path)
					{
						ReportFailed("Directory path '{0}' is not writable.", Path);
					}
					else
					{
						ReportFailed("Directory path '{0}' ({1}) is not writable.", Path, absolutePath);
					}

					absolutePath = null;
				}
			}
			else
			{
				if (absolutePath == Path)
				{
					ReportFailed("Directory path '{0}' does not exist.", Path);
				}
				else
				{
					ReportFailed("Directory path '{0}' ({1}) does not exist.", Path, absolutePath);
				}

				absolutePath = null;
			}

			return absolutePath;
		}
	}
}
