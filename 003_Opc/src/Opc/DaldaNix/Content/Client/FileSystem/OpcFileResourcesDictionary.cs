/*
 * Supplies fixed English messages for failures when a client works with a file node. They cover a
 * missing child method for an operation, a method result that lacks a value or returns an unusable
 * one, a node that cannot be found, and a method whose arguments lack the expected input or
 * output. Each property returns the same string literal on every call, with no formatting
 * placeholders to fill.
 */
namespace Opc.DaldaNix.Content.Client.FileSystem
{
    internal static class OpcFileResourcesDictionary
    {
        #region Content Tokens

        /// <summary>
        /// The not-supported messages name the child method node the file node was expected to
        /// have: Close, GetPosition, Open, Read, SetPosition or Write.
        /// </summary>
        internal static string FileCloseIsNotSupported
        {
            get { return @"The file node does not support closing (missing child method node with the name 'Close')."; }
        }

        internal static string FileGetPositionIsNotSupported
        {
            get { return @"The file node does not support querying the file position (missing child mehtod node with the name 'GetPosition')."; }
        }

        /// <summary>
        /// The Incompatible and Missing messages come in pairs per method result: one for a value
        /// of the wrong kind, one for no value at all.
        /// </summary>
        internal static string FileGetPositionPositionIsIncompatible
        {
            get { return @"The file get position method node of the file node does provide a incompatible file position."; }
        }

        internal static string FileGetPositionPositionIsMissing
        {
            get { return @"The file get position method node of the file node does not provide the file position."; }
        }

        /// <summary>
        /// Covers a file node that could not be found at all, as opposed to one lacking a method.
        /// </summary>
        internal static string FileNodeNotFound
        {
            get { return @"The file node specified could not found."; }
        }

        internal static string FileOpenHandleIsIncompatible
        {
            get { return @"The file open method node of the file node does provide a incompatible file handle."; }
        }

        internal static string FileOpenHandleIsMissing
        {
            get { return @"The file open method node of the file node does not provide a file handle."; }
        }

        internal static string FileOpenIsNotSupported
        {
            get { return @"The file node does not support opening (missing child method node with the name 'Open')."; }
        }

        internal static string FileReadDataIsIncompatible
        {
            get { return @"The file read method node of the file nodes does provide incompatible file data."; }
        }

        internal static string FileReadDataIsMissing
        {
            get { return @"The file read method node of the file nodes does not provide the file data."; }
        }

        internal static string FileReadIsNotSupported
        {
            get { return @"The file node does not support reading (missing child method node with the name 'Read')."; }
        }

        internal static string FileSetPositionIsNotSupported
        {
            get { return @"The file node does not support updating the file position (missing child method node with the name 'SetPosition')."; }
        }

        internal static string FileWriteIsNotSupported
        {
            get { return @"The file node does not support writing (missing child method node with the name 'Write')."; }
        }

        /// <summary>
        /// The input argument messages cover data, handle, length, mode and position; each applies
        /// when a method has no suitable input argument for that value.
        /// </summary>
        internal static string MissingInputArgumentData
        {
            get { return @"The method does not provide an appropriate input argument for the file data."; }
        }

        internal static string MissingInputArgumentHandle
        {
            get { return @"The method does not provide an appropriate input argument for the file handle."; }
        }

        internal static string MissingInputArgumentLength
        {
            get { return @"The method does not provide an appropriate input argument for the file data length."; }
        }

        internal static string MissingInputArgumentMode
        {
            get { return @"The method does not provide an appropriate input argument for the file mode."; }
        }

        internal static string MissingInputArgumentPosition
        {
            get { return @"The method does not provide an appropriate input argument for the file position."; }
        }

        /// <summary>
        /// The output argument messages cover only data, handle and position.
        /// </summary>
        internal static string MissingOutputArgumentData
        {
            get { return @"The method does not provide an appropriate output argument for the file data."; }
        }

        internal static string MissingOutputArgumentHandle
        {
            get { return @"The method does not provide an appropriate output argument for the file handle."; }
        }

        internal static string MissingOutputArgumentPosition
        {
            get { return @"The method does not provide an appropriate output argument for the file position."; }
        }

        #endregion Content Tokens
    }
}
