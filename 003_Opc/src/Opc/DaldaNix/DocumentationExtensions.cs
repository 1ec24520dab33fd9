/*
 * Joins the text lines of a binary schema Documentation element with the platform newline,
 * returning null when the documentation is null or has no lines. For example, the lines "a" and
 * "b" become "a", a newline, then "b".
 */
using System;
using SchemaBinary = Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix
{
    internal static class DocumentationExtensions
    {
        #region Public Methods

        public static String GetText(this SchemaBinary.Documentation documentation)
        {
            var lines = documentation?.Text;
            if (lines is
            {
                Length: > 0
            })
            {
                return String.Join(Environment.NewLine, lines);
            }

            return null;
        }

        #endregion
    }
}
