using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides data for the <see cref="OpcPathProbing.Failed"/> event.
    /// </summary>
    public class OpcPathProbingFailedEventArgs : EventArgs
    {
        private readonly Exception exception;
        private readonly string message;

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="OpcPathProbingFailedEventArgs"/> class with the 
        /// specified exception.
        /// </summary>
        /// 
        /// <param name="exception">
        /// The <see cref="Exception"/> that represents the error.
        /// </param>
        public OpcPathProbingFailedEventArgs(Exception exception)
        {
            this.exception = exception;
            // The message defaults to the exception's message and is null when the exception is
            // null.
            this.message = exception?.Message;
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="OpcPathProbingFailedEventArgs"/> class with the 
        /// specified exception and message.
        /// </summary>
        /// 
        /// <param name="exception">
        /// The <see cref="Exception"/> that represents the error.
        /// </param>
        /// <param name="message">
        /// The message that overrides the message given by the <paramref name="exception"/>.
        /// </param>
        public OpcPathProbingFailedEventArgs(Exception exception, string message)
            : this(exception)
        {
            // An empty or null override keeps the exception's message.
            if (!string.IsNullOrEmpty(message))
            {
                this.message = message;
            }
        }

        /// <summary>
        /// Gets the <see cref="Exception"/> that throw this error.
        /// </summary>
        /// 
        /// <value>
        /// The <see cref="Exception"/> instance used to create this instance.
        /// </value>
        public Exception Exception
        {
            get
            {
                return exception;
            }
        }

        /// <summary>
        /// Gets the message that describes the error.
        /// </summary>
        /// 
        /// <value>
        /// The informational description.
        /// </value>
        public string Message
        {
            get
            {
                return message;
            }
        }
    }
}
