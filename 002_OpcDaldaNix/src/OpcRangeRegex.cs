/*
 * Builds a case-insensitive, compiled regular expression for range text by composing small
 * fragments: an optionally negated number as a bound, pairs of bounds joined by a hyphen, and the
 * whole enclosed between group start and end markers, with optional whitespace around them.
 */
using System;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace Opc.DaldaNix
{
    [Serializable]
    internal class OpcRangeRegex : Regex
    {
        public static readonly String EndGroup = "}]";
        public static readonly String StartGroup = "[{";

        public OpcRangeRegex()
         : base(OpcRangeRegex.CreatePattern(), OpcRangeRegex.CreateOptions())
        { }

        private OpcRangeRegex(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// IgnorePatternWhitespace means literal spaces in the pattern are not matched, so every
        /// allowed gap is written as an optional whitespace fragment; ExplicitCapture stops unnamed
        /// groups from capturing.
        /// </summary>
        private static RegexOptions CreateOptions()
        {
            return RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace;
        }

        private static String CreatePattern()
        {
            String digitPattern = OpcRegexPattern.Form(
                OpcRegexPattern.Digit);

            // A negative bound allows whitespace between the minus sign and the digits.
            String negativeDigitPattern = OpcRegexPattern.Form(
                OpcRegexPattern.Minus,
                OpcRegexPattern.Optional(OpcRegexPattern.Whitespace),
                digitPattern);

            String boundPattern = OpcRegexPattern.Form(
                OpcRegexPattern.AnyOf(new String[] { digitPattern, negativeDigitPattern }));

            // One or more bound pairs, each made of a lower and an upper bound separated by a
            // hyphen.
            String boundsPattern = OpcRegexPattern.OneOrMore(
                boundPattern,
                OpcRegexPattern.Optional(OpcRegexPattern.Whitespace),
                OpcRegexPattern.Hyphen,
                OpcRegexPattern.Optional(OpcRegexPattern.Whitespace),
                boundPattern);

            String rangePattern = OpcRegexPattern.Form(
                OpcRegexPattern.Optional(OpcRegexPattern.Whitespace),
                OpcRegexPattern.StartGroup,
                OpcRegexPattern.Optional(OpcRegexPattern.Whitespace),
                boundsPattern,
                OpcRegexPattern.Optional(OpcRegexPattern.Whitespace),
                OpcRegexPattern.EndGroup);

            return rangePattern;
        }
    }
}
