using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Opc.DaldaNix.Server.Classic
{
    /// <summary>
    /// Reads or writes JSON messages on a stream of the gateway process, one message per line
    /// (UTF-8).
    /// </summary>
    internal sealed class JsonPipe : IDisposable
    {
        #region Private Fields

        private readonly Stream _stream;
        private readonly int _maxMessageLength;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonPipe"/> class.
        /// </summary>
        /// <param name="stream">The stream to read from or to write to.</param>
        /// <param name="maxMessageLength">The largest message in bytes that is read.</param>
        public JsonPipe(Stream stream, int maxMessageLength)
        {
            _stream = stream;
            _maxMessageLength = maxMessageLength;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the next message.
        /// </summary>
        /// <exception cref="EndOfStreamException">The stream ended before a whole message.</exception>
        public JObject Read()
        {
            using (var buffer = new MemoryStream())
            {
                while (true)
                {
                    var value = _stream.ReadByte();
                    if (value < 0)
                        throw new EndOfStreamException();
                    if (value == '\n')
                        break;
                    if (buffer.Length >= _maxMessageLength)
                        throw new InvalidDataException();
                    buffer.WriteByte((byte)value);
                }

                return JObject.Parse(Encoding.UTF8.GetString(buffer.GetBuffer(), 0, (int)buffer.Length));
            }
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        public void Write(JObject message)
        {
            var bytes = Encoding.UTF8.GetBytes(message.ToString(Formatting.None) + "\n");
            _stream.Write(bytes, 0, bytes.Length);
            _stream.Flush();
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            _stream.Dispose();
        }

        #endregion
    }
}
