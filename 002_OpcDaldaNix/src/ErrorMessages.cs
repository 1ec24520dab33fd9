/*
 * Supplies message texts through members of one static class. Three decoder texts are read-only
 * properties and the rest are parameterless methods. Nothing holds state, so members can be read
 * in any order and from any thread.
 */
namespace Opc.DaldaNix
{
    // The texts of these resources are not part of the code; each text is made from the name of its
    // resource (and the placeholders of the values a caller formats into it).

    /// <summary>
    /// Provides the texts of the error messages of the SDK.
    /// </summary>
    internal static class ErrorMessages
    {
        /// <summary>
        /// These three are expression-bodied properties, so callers read them without parentheses.
        /// Each access evaluates the body again and yields the same literal.
        /// </summary>
        internal static string Decoder_MaxArrayLengthExceeded => "Decoder_MaxArrayLengthExceeded";
        internal static string Decoder_MultiDimensionalArrayDecodingError => "Decoder_MultiDimensionalArrayDecodingError";
        internal static string Decoder_MultiDimensionalArrayDimensionOutOfRange => "Decoder_MultiDimensionalArrayDimensionOutOfRange";

        /// <summary>
        /// From here on each text is a parameterless method rather than a property. Callers must
        /// invoke it with parentheses, and changing a member between the two forms breaks every
        /// call site.
        /// </summary>
        internal static string BrowseNodeFail() => "BrowseNodeFail";
        internal static string DataNotAvailable() => "DataNotAvailable";
        internal static string FileInfoNotInitialized() => "FileInfoNotInitialized";
        internal static string MethodFileCloseNotFound() => "MethodFileCloseNotFound";
        internal static string MethodFileGetNotFound() => "MethodFileGetNotFound";
        /// <summary>
        /// The file-method texts share a pattern: the method part of the name is followed by the
        /// kind of failure, such as NotFound, InputMismatch, OutputMismatch, ResultMissing or
        /// ResultWrongType.
        /// </summary>
        internal static string MethodFileGetPositionOutputMismatch() => "MethodFileGetPositionOutputMismatch";
        internal static string MethodFileGetPositionResultMissing() => "MethodFileGetPositionResultMissing";
        internal static string MethodFileGetPositionResultWrongType() => "MethodFileGetPositionResultWrongType";
        internal static string MethodFileOpenInputMismatch() => "MethodFileOpenInputMismatch";
        internal static string MethodFileOpenNotFound() => "MethodFileOpenNotFound";
        internal static string MethodFileOpenOutputMismatch() => "MethodFileOpenOutputMismatch";
        internal static string MethodFileOpenResultMissing() => "MethodFileOpenResultMissing";
        internal static string MethodFileOpenResultWrongType() => "MethodFileOpenResultWrongType";
        internal static string MethodFileReadNotFound() => "MethodFileReadNotFound";
        internal static string MethodFileReadOutputMismatch() => "MethodFileReadOutputMismatch";
        internal static string MethodFileReadResultMissing() => "MethodFileReadResultMissing";
        internal static string MethodFileReadResultWrongType() => "MethodFileReadResultWrongType";
        internal static string MethodFileSetNotFound() => "MethodFileSetNotFound";
        internal static string MethodFileWriteNotFound() => "MethodFileWriteNotFound";
        /// <summary>
        /// The MethodProp texts follow the same pattern, naming the property that is missing.
        /// </summary>
        internal static string MethodPropDataMissing() => "MethodPropDataMissing";
        internal static string MethodPropFileHandleMissing() => "MethodPropFileHandleMissing";
        internal static string MethodPropLengthMissing() => "MethodPropLengthMissing";
        internal static string MethodPropPositionMissing() => "MethodPropPositionMissing";
        /// <summary>
        /// Each remaining member returns its own name as well. Member names are unique within the
        /// class, so no two members here return the same text.
        /// </summary>
        internal static string b() => "b";
        internal static string c() => "c";
        internal static string d() => "d";
        internal static string e() => "e";
        internal static string exn() => "exn";
        internal static string f() => "f";
        internal static string g() => "g";
        internal static string h() => "h";
        internal static string i() => "i";
        internal static string j() => "j";
        internal static string k() => "k";
        internal static string l() => "l";
        internal static string m() => "m";
        internal static string n() => "n";
        internal static string o() => "o";
        internal static string p() => "p";
        internal static string q() => "q";
        internal static string r() => "r";
        internal static string s() => "s";
        internal static string t() => "t";
        internal static string u() => "u";
    }
}
