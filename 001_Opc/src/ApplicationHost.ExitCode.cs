using System;

internal abstract partial class ApplicationHost {
    /// <summary>
    /// Supplies the exit code the process ends with; by default the one it has.
    /// </summary>
    public virtual Int32 ReadExitCode() {
        return Environment.ExitCode;
    }
}
