using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides information about the <see cref="OpcPathProbing.Failed"/> event.
    /// </summary>
    public class OpcPathProbingFailedEventArgs : EventArgs
    {
        #region Fields

        private readonly Exception exception;
        private readonly String message;

        #endregion

        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPathProbingFailedEventArgs"/> class.
        /// </summary>
        /// <param name="exception">
        /// An <see cref="System.Exception"/> that contains the underlying exception or
        /// <c>null</c> if the failure is not caused by an exception.
        /// </param>
        public OpcPathProbingFailedEventArgs(Exception exception)
        {
            this.exception = exception;
            // By default the message is the exception's message, and null when no exception is
            // given.
            this.message = exception?.Message;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPathProbingFailedEventArgs"/> class.
        /// </summary>
        /// <param name="exception">
        /// An <see cref="System.Exception"/> that contains the underlying exception or
        /// <c>null</c> if the failure is not caused by an exception.
        /// </param>
        /// <param name="message">
        /// A message that describes the error.
        /// </param>
        public OpcPathProbingFailedEventArgs(Exception exception, String message) : this(exception)
        {
            // A null or empty message keeps the exception's message instead of overwriting it.
            if (!String.IsNullOrEmpty(message))
            {
                this.message = message;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the exception that is/are causing the failure.
        /// </summary>
        /// <value>
        /// An <see cref="System.Exception"/> containing the underlying exception or
        /// <c>null</c> if the failure is not caused by an exception.
        /// </value>
        /// <seealso cref="System.Exception"/>
        public Exception Exception => this.exception;

        /// <summary>
        /// Gets the message that describes the error.
        /// </summary>
        /// <value>
        /// A <see cref="String"/> containing the message to deliver to the user.
        /// </value>
        public String Message => this.message;

        #endregion
    }
}
