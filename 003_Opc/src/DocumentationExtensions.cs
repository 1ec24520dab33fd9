/// <summary>
/// Joins a schema Documentation element's Text entries with the platform newline, returning null
/// when the documentation or its Text is null or Text is empty.
/// </summary>
internal static class DocumentationExtensions
{
    public static string GetDocumentationText(this Opc.Ua.Schema.Binary.Documentation documentation)
    {
        if (documentation?.Text is object ? 0 < documentation.Text.Length : false)
        {
            return string.Join(
                System.Environment.NewLine,
                documentation.Text);
        }
        else
        {
            return null;
        }
    }
}
