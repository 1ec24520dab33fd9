/*
 * Joins a Documentation's Text lines with Environment.NewLine; a null documentation, null array or
 * empty array gives null.
 */
using System;
using Opc.Ua.Schema.Binary;

internal static class DocumentationExtensions
{
    public static string GetDocumentationText(this Documentation documentation)
    {
        var lines = documentation?.Text;

        return lines != null && lines.Length != 0 ? string.Join(Environment.NewLine, lines) : null;
    }
}
