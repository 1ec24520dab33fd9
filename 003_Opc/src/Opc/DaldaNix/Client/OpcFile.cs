using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides static methods for performing streaming operations on an object node of type FileType.
    /// </summary>
    public static class OpcFile
    {
        /// <summary>
        /// Appends text to the end of the file under the specified node; the file is created if it does not already exist.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to append to.
        /// </param>
        /// <param name="contents">
        /// A collection of strings to append.
        /// </param>
        public static void AppendAllLines(OpcClient client, OpcNodeId fileNodeId, params string[] contents)
        {
            // The cast picks the enumerable overload instead of calling this method again.
            AppendAllLines(client, fileNodeId, (IEnumerable<string>)contents);
        }

        /// <summary>
        /// Appends text to the end of the file under the specified node; the file is created if it does not already exist.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to append to.
        /// </param>
        /// <param name="contents">
        /// A collection of strings to append.
        /// </param>
        public static void AppendAllLines(OpcClient client, OpcNodeId fileNodeId, IEnumerable<string> contents)
        {
            // Checked before the file is opened, so a null collection never opens the file.
            ArgumentGuard.ThrowIfNullDeep(contents, nameof(contents), false);

            // Uses the default UTF-8 writer; disposing it flushes the buffered text and closes the
            // file stream.
            using (var stream = OpcFile.AppendText(client, fileNodeId))
            {
                foreach (string content in contents)
                {
                    // Each string gets a line terminator, including the last one.
                    stream.WriteLine(content);
                }
            }
        }

        /// <summary>
        /// Appends text to the end of the file under the specified node; the file is created if it does not already exist.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to append to.
        /// </param>
        /// <param name="contents">
        /// A collection of strings to append.
        /// </param>
        /// <param name="encoding">
        /// The <see cref="Encoding"/> to apply when appending the string.
        /// </param>
        public static void AppendAllLines(OpcClient client, OpcNodeId fileNodeId, IEnumerable<string> contents, Encoding encoding)
        {
            // The encoding itself is checked inside AppendText, after this check on the contents.
            ArgumentGuard.ThrowIfNullDeep(contents, nameof(contents), false);

            // Disposing the writer flushes any buffered text to the file before it is closed.
            using (var stream = OpcFile.AppendText(client, fileNodeId, encoding))
            {
                foreach (string content in contents)
                {
                    stream.WriteLine(content);
                }
            }
        }

        /// <summary>
        /// Appends text to the end of the file under the specified node; the file is created if it does not already exist.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to append to.
        /// </param>
        /// <param name="contents">
        /// The string to append to the file.
        /// </param>
        public static void AppendAllText(OpcClient client, OpcNodeId fileNodeId, string contents)
        {
            // Unlike the line overloads, no line terminator is added to the text.
            ArgumentGuard.ThrowIfNullDeep(contents, nameof(contents), false);

            // Data reaches the server only as the writer flushes, so an error can surface while
            // the writer is disposed rather than on Write.
            using (var writer = AppendText(client, fileNodeId))
            {
                writer.Write(contents);
            }
        }

        /// <summary>
        /// Appends text to the end of the file under the specified node; the file is created if it does not already exist.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to append to.
        /// </param>
        /// <param name="contents">
        /// A string to append to the file.
        /// </param>
        /// <param name="encoding">
        /// The <see cref="Encoding"/> to apply when appending the string.
        /// </param>
        public static void AppendAllText(OpcClient client, OpcNodeId fileNodeId, string contents, Encoding encoding)
        {
            ArgumentGuard.ThrowIfNullDeep(contents, nameof(contents), false);

            // The encoding is validated inside AppendText before the file is opened.
            using (var writer = AppendText(client, fileNodeId, encoding))
            {
                writer.Write(contents);
            }
        }

        /// <summary>
        /// Appends text to the end of the file under the specified node; the file is created if it does not already exist.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to append to.
        /// </param>
        /// <returns>
        /// A stream writer that writes data in a specific encoding.
        /// </returns>
        public static StreamWriter AppendText(OpcClient client, OpcNodeId fileNodeId)
        {
            // Encoding.UTF8 writes a byte order mark at the start of the stream, which for an
            // append lands in the middle of existing content.
            return AppendText(client, fileNodeId, Encoding.UTF8);
        }

        /// <summary>
        /// Appends text to the end of the file under the specified node; the file is created if it does not already exist.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to append to.
        /// </param>
        /// <param name="encoding">
        /// The <see cref="Encoding"/> to apply when appending the string.
        /// </param>
        /// <returns>
        /// A stream writer that writes data in a specific encoding.
        /// </returns>
        public static StreamWriter AppendText(OpcClient client, OpcNodeId fileNodeId, Encoding encoding)
        {
            // Checked before opening, so a null encoding never leaves the file open.
            ArgumentGuard.ThrowIfNullDeep(encoding, nameof(encoding), false);

            // The file is opened before the writer is built; if building the writer throws, the
            // stream is not disposed here.
            var stream = Open(client, fileNodeId, OpcFileMode.AppendWrite);
            // The buffer is sized from the largest byte string the transport allows, so each flush
            // stays within one transfer unit.
            var bufferSize = client.Configuration.TransportQuotas.MaxByteStringLength;

            return new StreamWriter(stream, encoding, bufferSize);
        }
    
        /// <summary>
        /// Opens an OPC UA compliant file in order to read from or write to it.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to open.
        /// </param>
        /// <param name="mode">
        /// One of the <see cref="OpcFileMode"/> values that specifies whether
        /// a file is created if one does not exist, and determines whether
        /// the contents of an existing file are retained or overwritten.
        /// </param>
        /// <returns>
        /// A stream on the open file identified by the <paramref name="fileNodeId"/>.
        /// </returns>
        public static OpcFileStream Open(OpcClient client, OpcNodeId fileNodeId, OpcFileMode mode)
        {
            ArgumentGuard.ThrowIfNullDeep(client, nameof(client), false);
            // The name reported on failure is "nodeId", not the parameter's name.
            ArgumentGuard.ThrowIfNullDeep(fileNodeId, "nodeId", false);

            // Client and node are checked here, so every static helper that opens a file gets
            // these checks.
            return new OpcFileStream(client, fileNodeId, mode);
        }

        /// <summary>
        /// Opens an existing OPC UA compliant file for reading.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to read from.
        /// </param>
        /// <returns>
        /// A file <see cref="OpcFileStream"/> set to <see cref="OpcFileMode.Read"/> that
        /// provides read access to an existing file under the path specified.
        /// </returns>
        public static OpcFileStream OpenRead(OpcClient client, OpcNodeId fileNodeId)
        {
            return Open(client, fileNodeId, OpcFileMode.Read);
        }

        /// <summary>
        /// Opens an existing OPC UA compliant file for reading with the default UTF8 encoding.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to read from.
        /// </param>
        /// <returns>
        /// A <see cref="StreamReader"/> object initialized to use the default UTF8 encoding that reads characters from the requested file.
        /// </returns>
        public static StreamReader OpenText(OpcClient client, OpcNodeId fileNodeId)
        {
            // The client's configuration is read before Open checks client for null, so a null
            // client fails here with a plain null reference error.
            var bufferSize = client.Configuration.TransportQuotas.MaxByteStringLength;
            var fileStream = Open(client, fileNodeId, OpcFileMode.Read);

            // true makes the reader detect a byte order mark and use the encoding it marks instead
            // of UTF-8.
            return new StreamReader(fileStream, Encoding.UTF8, true, bufferSize);
        }

        /// <summary>
        /// Opens an existing OPC UA compliant file for writing.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to write to.
        /// </param>
        /// <returns>
        /// A file <see cref="OpcFileStream"/> set to <see cref="OpcFileMode.Write"/> that
        /// provides write access to an existing file under the path specified.
        /// </returns>
        public static OpcFileStream OpenWrite(OpcClient client, OpcNodeId fileNodeId)
        {
            return Open(client, fileNodeId, OpcFileMode.Write);
        }

        /// <summary>
        /// Opens an OPC UA compliant file, reads the contents of the file into a byte array, and then closes the file.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to read from.
        /// </param>
        /// <returns>
        /// A collection of bytes representing the contents of the file.
        /// </returns>
        public static byte[] ReadAllBytes(OpcClient client, OpcNodeId fileNodeId)
        {
            using (var source = OpenRead(client, fileNodeId))
            {
                // The buffer matches the transport's largest byte string, so one read can take up
                // to a full transfer.
                var buffer = new byte[client.Configuration.TransportQuotas.MaxByteStringLength];

                using (var target = new MemoryStream())
                {
                    // A read of 0 means end of file; the loop keeps reading until then, since one
                    // read may return fewer bytes than the file holds.
                    int offset = source.Read(buffer, 0, buffer.Length);

                    while (offset > 0)
                    {
                        // Only the bytes read are copied, so a short final read does not add stale
                        // data from the buffer.
                        target.Write(buffer, 0, offset);
                        offset = source.Read(buffer, 0, buffer.Length);
                    }

                    // ToArray copies the data, so the returned array stays valid after the memory
                    // stream is disposed.
                    return target.ToArray();
                }
            }
        }

        /// <summary>
        /// Opens an OPC UA compliant text file, reads all lines of the file using the
        /// <see cref="Encoding.UTF8"/> encoding, and then closes the file.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to read from.
        /// </param>
        /// <returns>
        /// A collection of strings representing the text content of the lines within the file.
        /// </returns>
        public static string[] ReadAllLines(OpcClient client, OpcNodeId fileNodeId)
        {
            return ReadAllLines(client, fileNodeId, Encoding.UTF8);
        }

        /// <summary>
        /// Opens an OPC UA compliant text file, reads all lines of the file using the
        /// specified <see cref="Encoding"/>, and then closes the file.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to read from.
        /// </param>
        /// <param name="encoding">
        /// The byte encoding for text stored in the file.
        /// </param>
        /// <returns>
        /// A collection of strings representing the text content of the lines within the file.
        /// </returns>
        public static string[] ReadAllLines(OpcClient client, OpcNodeId fileNodeId, Encoding encoding)
        {
            // Unlike OpenText, byte order mark detection is off here, so the given encoding is
            // always used.
            ArgumentGuard.ThrowIfNullDeep(encoding, nameof(encoding), false);

            var lines = new List<string>();

            var transportQuotas = client.Configuration.TransportQuotas;
            var bufferSize = transportQuotas.MaxByteStringLength;

            // The reader owns the file stream, so disposing it also closes the file.
            using (var stream = new StreamReader(OpenRead(client, fileNodeId), encoding, false, bufferSize))
            {
                string line;

                // ReadLine returns null only at end of file, so an empty file yields an empty
                // array and blank lines come through as empty strings.
                while ((line = stream.ReadLine()) != null)
                {
                    lines.Add(line);
                }
            }

            return lines.ToArray();
        }

        /// <summary>
        /// Opens an OPC UA compliant text file, reads all text using the
        /// <see cref="Encoding.UTF8"/> encoding, and then closes the file.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to read from.
        /// </param>
        /// <returns>
        /// A string containing all text of the file.
        /// </returns>
        public static string ReadAllText(OpcClient client, OpcNodeId fileNodeId)
        {
            return ReadAllText(client, fileNodeId, Encoding.UTF8);
        }

        /// <summary>
        /// Opens an OPC UA compliant text file, reads all text using the
        /// specified <see cref="Encoding"/>, and then closes the file.
        /// </summary>
        /// <param name="client">
        /// The <see cref="OpcClient"/> instance the operation is to be executed through.
        /// </param>
        /// <param name="fileNodeId">
        /// The node ID of the FileType object node to read from.
        /// </param>
        /// <param name="encoding">
        /// The byte encoding for text stored in the file.
        /// </param>
        /// <returns>
        /// A string containing all text of the file.
        /// </returns>
        public static string ReadAllText(OpcClient client, OpcNodeId fileNodeId, Encoding encoding)
        {
            ArgumentGuard.ThrowIfNullDeep(encoding, nameof(encoding), false);

            // The whole file is held in memory before decoding, so the file size limits memory
            // use.
            var buffer = ReadAllBytes(client, fileNodeId);

            // The reader skips a byte order mark of the given encoding at the start of the file,
            // so it does not appear in the returned text.
            using (var reader = new StreamReader(new MemoryStream(buffer), encoding, false))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
