/// <summary>
/// Terminates the process on OutOfMemoryException; otherwise returns true, so it can serve as a
/// catch filter.
/// </summary>
internal static class ExceptionExtensions
{
    public static bool FailOnOutOfMemory(
        this System.Exception exception)
    {
        if (exception is System.OutOfMemoryException)
        {
            System.Environment.FailFast(exception.Message, exception);
        }
        return true;
    }
}
