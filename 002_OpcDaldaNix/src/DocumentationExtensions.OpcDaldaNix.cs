/*
 * Joins a schema Documentation's text lines with the platform newline, and returns null when the
 * documentation is null or has no lines.
 */
using System;
using System.Linq;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix
{
    static class DocumentationExtensions
    {
        public static string GetText(this Documentation documentation)
        {
            var lines = documentation?.Text;
            
            if (lines != null && lines.Length > 0)
            {
                return String.Join(Environment.NewLine, lines);
            }
            
            return null;
        }
    }
}
