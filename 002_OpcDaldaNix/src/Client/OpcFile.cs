using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides static methods for opening, reading and appending OPC UA file objects.
    /// </summary>
    public static class OpcFile
    {
        /// <summary>
        /// <para>Appends lines to a file on an OPC UA server, and then closes the file.</para>
        /// <para></para>
        /// <para>This method uses UTF-8 encoding.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to which to append the specified lines.</param>
        /// <param name="contents">Specifies the array of strings to write to the file.</param>
        public static void AppendAllLines(
            OpcClient client, 
            OpcNodeId fileNodeId, 
            params string[] contents)
        {
            // Cast to the enumerable overload so the call does not recurse into this params
            // overload.
            AppendAllLines(client, fileNodeId, (IEnumerable<string>)contents);
        }

        /// <summary>
        /// <para>Appends lines to a file on an OPC UA server, and then closes the file.</para>
        /// <para></para>
        /// <para>This method uses UTF-8 encoding.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to which to append the specified lines.</param>
        /// <param name="contents">Specifies the collection of strings to write to the file.</param>
        public static void AppendAllLines(
            OpcClient client, 
            OpcNodeId fileNodeId, 
            IEnumerable<string> contents)
        {
            // Checked before the file is opened, so null contents never opens a stream on the
            // server.
            ArgumentGuard.ThrowIfNull(contents, StringResources.ArgumentName.contents);

            // Disposing the writer flushes it and closes the server file, even when enumeration
            // throws partway.
            using (StreamWriter writer = AppendText(client, fileNodeId))
            {
                foreach (string line in contents)
                {
                    // Each line is followed by the writer's newline, including the last one.
                    writer.WriteLine(line);
                }
            }
        }

        /// <summary>
        /// <para>Appends lines to a file on an OPC UA server, and then closes the file.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to which to append the specified lines.</param>
        /// <param name="contents">Specifies the collection of strings to write to the file.</param>
        /// <param name="encoding">Specifies the character encoding to use.</param>
        public static void AppendAllLines(
            OpcClient client,
            OpcNodeId fileNodeId,
            IEnumerable<string> contents,
            Encoding encoding)
        {
            // Checked before opening; a null encoding is rejected inside AppendText.
            ArgumentGuard.ThrowIfNull(contents, StringResources.ArgumentName.contents);

            // Disposing the writer flushes it and closes the server file.
            using (StreamWriter writer = AppendText(client, fileNodeId, encoding))
            {
                foreach (string line in contents)
                {
                    writer.WriteLine(line);
                }
            }
        }

        /// <summary>
        /// <para>Appends a string to a file on an OPC UA server, and then closes the file.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to which to append the specified string.</param>
        /// <param name="contents">Specifies the string to append to the file.</param>
        public static void AppendAllText(OpcClient client, OpcNodeId fileNodeId, string contents)
        {
            // Checked before the file is opened; no newline is added after the text.
            ArgumentGuard.ThrowIfNull(contents, StringResources.ArgumentName.contents);

            using (StreamWriter writer = AppendText(client, fileNodeId))
            {
                writer.Write(contents);
            }
        }

        /// <summary>
        /// <para>Appends a string to a file on an OPC UA server, and then closes the file.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to which to append the specified string.</param>
        /// <param name="contents">Specifies the string to append to the file.</param>
        /// <param name="encoding">Specifies the character encoding to use.</param>
        public static void AppendAllText(
            OpcClient client, 
            OpcNodeId fileNodeId, 
            string contents, 
            Encoding encoding)
        {
            // Checked before opening; a null encoding is rejected inside AppendText.
            ArgumentGuard.ThrowIfNull(contents, StringResources.ArgumentName.contents);

            using (StreamWriter writer = AppendText(client, fileNodeId, encoding))
            {
                writer.Write(contents);
            }
        }

        /// <summary>
        /// <para>Opens a file for appending UTF-8 encoded text.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to open for writing.</param>
        /// <returns>A stream writer to write UTF-8 encoded text to the file to the OPC UA server.</returns>
        public static StreamWriter AppendText(OpcClient client, OpcNodeId fileNodeId)
        {
            return AppendText(client, fileNodeId, Encoding.UTF8);
        }

        /// <summary>
        /// <para>Opens a file for appending text in the specified encoding.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to open for writing.</param>
        /// <param name="encoding">Specifies the character encoding to use.</param>
        /// <returns>A stream writer to write encoded text to the file to the OPC UA server.</returns>
        public static StreamWriter AppendText(OpcClient client, OpcNodeId fileNodeId, Encoding encoding)
        {
            ArgumentGuard.ThrowIfNull(encoding, StringResources.ArgumentName.encoding);

            // Opened for append before the buffer size is read, so a null client is reported by
            // Open's guard.
            var stream = Open(client, fileNodeId, OpcFileMode.AppendWrite);
            // The buffer size matches the transport's maximum byte string length, so one flush
            // fits in a single transfer.
            var bufferSize = client.Configuration.TransportQuotas.MaxByteStringLength;

            // Disposing the writer also disposes the stream and closes the file.
            return new StreamWriter(stream, encoding, bufferSize);
        }

        /// <summary>
        /// <para>Opens a file on an OPC UA server with the specified mode.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to open for reading or writing.</param>
        /// <param name="mode">Specifies the access mode by which to open the file.</param>
        /// <returns>A stream to access the file on the OPC UA server.</returns>
        public static OpcFileStream Open(OpcClient client, OpcNodeId fileNodeId, OpcFileMode mode)
        {
            // Every static entry point reaches these guards, except where client.Configuration is
            // read before Open is called.
            ArgumentGuard.ThrowIfNull(client, StringResources.ArgumentName.client);
            ArgumentGuard.ThrowIfNull(fileNodeId, StringResources.ArgumentName.fileNodeId);

            return new OpcFileStream(client, fileNodeId, mode);
        }

        /// <summary>
        /// <para>Opens an existing file for reading.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to open for reading.</param>
        /// <returns>A read-only stream for reading text from the file to the OPC UA server.</returns>
        public static OpcFileStream OpenRead(OpcClient client, OpcNodeId fileNodeId)
        {
            return Open(client, fileNodeId, OpcFileMode.Read);
        }

        /// <summary>
        /// <para>Opens an existing UTF-8 encoded text file for reading.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to open for reading.</param>
        /// <returns>A stream reader on the file.</returns>
        public static StreamReader OpenText(OpcClient client, OpcNodeId fileNodeId)
        {
            // Client.Configuration is read before Open's guard runs, so a null client gives a
            // null-reference error here rather than an argument error.
            var bufferSize = client.Configuration.TransportQuotas.MaxByteStringLength;

            // Byte order marks are detected and override UTF-8 when present.
            return new StreamReader(Open(client, fileNodeId, OpcFileMode.Read), Encoding.UTF8, true, bufferSize);
        }

        /// <summary>
        /// <para>Opens an existing file for writing.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to open for writing.</param>
        /// <returns>An unshared writable stream.</returns>
        public static OpcFileStream OpenWrite(OpcClient client, OpcNodeId fileNodeId)
        {
            return Open(client, fileNodeId, OpcFileMode.Write);
        }

        /// <summary>
        /// <para>Opens a file on an OPC UA server, reads the contents of the file into a byte array, and then closes the file.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to open for reading.</param>
        /// <returns>A byte array containing the contents of the file.</returns>
        public static byte[] ReadAllBytes(OpcClient client, OpcNodeId fileNodeId)
        {
            using (OpcFileStream stream = OpenRead(client, fileNodeId))
            {
                // The buffer is sized to the transport limit, so each Read requests at most one
                // maximum-length chunk.
                byte[] buffer = new byte[client.Configuration.TransportQuotas.MaxByteStringLength];

                using (MemoryStream contents = new MemoryStream())
                {
                    // Reads until the stream returns 0; a short read does not end the loop.
                    int count = stream.Read(buffer, 0, buffer.Length);

                    while (count > 0)
                    {
                        contents.Write(buffer, 0, count);
                        count = stream.Read(buffer, 0, buffer.Length);
                    }
                    
                    // An empty file gives an empty array, not null.
                    return contents.ToArray();
                }
            }
        }

        /// <summary>
        /// <para>Opens a text file on an OPC UA server, reads all lines of the file, and then closes the file.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to open for reading.</param>
        /// <returns>A string array containing all lines of the file.</returns>
        public static string[] ReadAllLines(OpcClient client, OpcNodeId fileNodeId)
        {
            return ReadAllLines(client, fileNodeId, Encoding.UTF8);
        }

        /// <summary>
        /// <para>Opens a text file on an OPC UA server, reads all lines of the file, and then closes the file.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to open for reading.</param>
        /// <param name="encoding">Specifies the character encoding to use.</param>
        /// <returns>A string array containing all lines of the file.</returns>
        public static string[] ReadAllLines(OpcClient client, OpcNodeId fileNodeId, Encoding encoding)
        {
            ArgumentGuard.ThrowIfNull(encoding, StringResources.ArgumentName.encoding);

            var lines = new List<string>();

            var bufferSize = client.Configuration.TransportQuotas.MaxByteStringLength;
            // Byte order marks are not detected here, so a BOM in the file is decoded with the
            // given encoding.
            var reader = new StreamReader(OpenRead(client, fileNodeId), encoding, false, bufferSize);
            
            // Disposing the reader closes the server file.
            using (reader)
            {
                var line = reader.ReadLine();

                // ReadLine returns null only at end of stream; empty lines are kept.
                while (line != null)
                {
                    lines.Add(line);
                    line = reader.ReadLine();
                }
            }

            return lines.ToArray();
        }

        /// <summary>
        /// <para>Opens a text file on an OPC UA server, reads all text of the file, and then closes the file.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to open for reading.</param>
        /// <returns>A string containing all text of the file.</returns>
        public static string ReadAllText(OpcClient client, OpcNodeId fileNodeId)
        {
            return ReadAllText(client, fileNodeId, Encoding.UTF8);
        }

        /// <summary>
        /// <para>Opens a text file on an OPC UA server, reads all text of the file, and then closes the file.</para>
        /// </summary>
        /// <param name="client">Specifies the OPC UA client.</param>
        /// <param name="fileNodeId">Specifies the Node ID of the file to open for reading.</param>
        /// <param name="encoding">Specifies the character encoding to use.</param>
        /// <returns>A string containing all text of the file.</returns>
        public static string ReadAllText(OpcClient client, OpcNodeId fileNodeId, Encoding encoding)
        {
            ArgumentGuard.ThrowIfNull(encoding, StringResources.ArgumentName.encoding);

            var bytes = ReadAllBytes(client, fileNodeId);

            // The whole file is decoded at once; a byte order mark of the given encoding is
            // stripped, as in ReadAllLines.
            using (var reader = new StreamReader(new MemoryStream(bytes), encoding, false))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
