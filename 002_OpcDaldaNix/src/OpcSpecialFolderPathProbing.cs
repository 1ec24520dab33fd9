using System;
using System.Diagnostics;
using System.IO;

namespace Opc.DaldaNix;

/// <summary>
/// Represents a strategy that provides the path to a given special folder within the current system.
/// </summary>
[DebuggerDisplay("SpecialFolder-Probing, Folder = {Folder}")]
public class OpcSpecialFolderPathProbing : OpcPathProbing
{
    private readonly Environment.SpecialFolder folder;

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcSpecialFolderPathProbing"/> class.
    /// </summary>
    /// <param name="folder">
    /// One of the <see cref="Environment.SpecialFolder"/> values.
    /// </param>
    /// <exception cref="ArgumentException">
    /// The <see cref="System.Environment.SpecialFolder"/> enumeration of <paramref name="folder"/> does not contain the specified value.
    /// </exception>
    public OpcSpecialFolderPathProbing(Environment.SpecialFolder folder)
    {
        // Rejects values outside the defined enum, since a plain cast to the enum can carry any
        // integer.
        if (!Enum.IsDefined(typeof(Environment.SpecialFolder), folder))
        {
            throw new ArgumentException(Resources.Error_InvalidEnumValue, "folder");
        }

        this.folder = folder;
    }

    /// <summary>
    /// Gets the <see cref="Environment.SpecialFolder"/> of this strategy.
    /// </summary>
    public Environment.SpecialFolder Folder => folder;

    /// <summary>
    /// Returns the folder path only if it exists and is writable. In every other case a failure is
    /// reported and null is returned.
    /// </summary>
    protected override string? EvaluateCore()
    {
        string? folderPath = null;
        try
        {
            folderPath = Environment.GetFolderPath(Folder);
        }
        catch (Exception e)
        {
            // A failed lookup leaves the path null. The existence check below then treats it as
            // missing, so a second failure is reported as well.
            ReportFailed(e, Resources.Error_RetrieveSpecialFolderFailed_2, Folder);
        }

        // This check also rejects null and empty paths.
        if (Directory.Exists(folderPath))
        {
            if (!PathValidator.IsDirectoryWritable(folderPath, false))
            {
                ReportFailed(Resources.Error_SpecialFolderWriteProtected_2, Folder, folderPath!);
                folderPath = null;
            }
        }
        else
        {
            ReportFailed(Resources.Error_SpecialFolderNotFound_2, Folder, folderPath!);
            folderPath = null;
        }

        return folderPath;
    }
}
