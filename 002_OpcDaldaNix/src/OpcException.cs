namespace Opc.DaldaNix
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Runtime.Serialization;
	using System.Security.Permissions;
	using System.Text;
	using Opc.Ua;

    /// <summary>
    /// The exception that is thrown when a OPC UA client communication error occurs.
    /// </summary>
    [Serializable]
    public class OpcException : Exception, IOpcContainer<ServiceResultException>, IOpcContainer
    {
        #region Fields
        /// <summary>
        /// The debugger hides these fields because the same data is exposed through the public
        /// properties.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ServiceResultException _exception;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcResult _result;
        /// <summary>
        /// Remains null when the error was not forwarded; serialization writes it only when a value
        /// is present.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ServiceKind? _forwardState;
        /// <summary>
        /// Built lazily by ObtainMessage on first access and then reused.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _message;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _stackTrace;
        private readonly OpcContext _context;
        #endregion
        #region Constructors
        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/>.
        /// </summary>
        public OpcException()
            : this(OpcContext.Empty) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified context.
        /// </summary>
        /// <param name="context">
        /// The additional diagnostics information for the exception.
        /// </param>
        public OpcException(OpcContext context)
            : this(context, new ServiceResultException()) { }

        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified message.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        public OpcException(string message)
            : this(OpcContext.Empty, message) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified context and message.
        /// </summary>
        /// <param name="context">
        /// The additional diagnostics information for the exception.
        /// </param>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        public OpcException(OpcContext context, string message)
            : this(context, new ServiceResultException(message)) { }

        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified status code.
        /// </summary>
        /// <param name="code">
        /// The <see cref="OpcStatusCode"/> value that indicates the reason the exception is thrown.
        /// </param>
        [CLSCompliant(false)]
        public OpcException(OpcStatusCode code)
            : this(OpcContext.Empty, code) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified context and status code.
        /// </summary>
        /// <param name="context">
        /// The additional diagnostics information for the exception.
        /// </param>
        /// <param name="code">
        /// The <see cref="OpcStatusCode"/> value that indicates the reason the exception is thrown.
        /// </param>
        [CLSCompliant(false)]
        public OpcException(OpcContext context, OpcStatusCode code)
            : this(context, new ServiceResultException((uint)code)) { }

        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified status code and message.
        /// </summary>
        /// <param name="code">
        /// The <see cref="OpcStatusCode"/> value that indicates the reason the exception is thrown.
        /// </param>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        [CLSCompliant(false)]
        public OpcException(OpcStatusCode code, string message)
            : this(OpcContext.Empty, code, message) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified context, status code and message.
        /// </summary>
        /// <param name="context">
        /// The additional diagnostics information for the exception.
        /// </param>
        /// <param name="code">
        /// The <see cref="OpcStatusCode"/> value that indicates the reason the exception is thrown.
        /// </param>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        [CLSCompliant(false)]
        public OpcException(OpcContext context, OpcStatusCode code, string message)
            : this(context, new ServiceResultException((uint)code, message)) { }

        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified status code, message and inner exception.
        /// </summary>
        /// <param name="code">
        /// The <see cref="OpcStatusCode"/> value that indicates the reason the exception is thrown.
        /// </param>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception, or <c>null</c> reference if no inner exception
        /// is specified.
        /// </param>
        [CLSCompliant(false)]
        public OpcException(OpcStatusCode code, string message, Exception inner)
            : this(OpcContext.Empty, code, message, inner) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified context, status code, message and inner exception.
        /// </summary>
        /// <param name="context">
        /// The additional diagnostics information for the exception.
        /// </param>
        /// <param name="code">
        /// The <see cref="OpcStatusCode"/> value that indicates the reason the exception is thrown.
        /// </param>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception, or <c>null</c> reference if no inner exception
        /// is specified.
        /// </param>
        [CLSCompliant(false)]
        public OpcException(OpcContext context, OpcStatusCode code, string message, Exception inner)
            : this(context, new ServiceResultException((uint)code, message, inner)) { }

        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified status code and inner exception.
        /// </summary>
        /// <param name="code">
        /// The <see cref="OpcStatusCode"/> value that indicates the reason the exception is thrown.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception, or <c>null</c> reference if no inner exception
        /// is specified.
        /// </param>
        [CLSCompliant(false)]
        public OpcException(OpcStatusCode code, Exception inner)
            : this(OpcContext.Empty, code, inner) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified context, status code and inner exception.
        /// </summary>
        /// <param name="context">
        /// The additional diagnostics information for the exception.
        /// </param>
        /// <param name="code">
        /// The <see cref="OpcStatusCode"/> value that indicates the reason the exception is thrown.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception, or <c>null</c> reference if no inner exception
        /// is specified.
        /// </param>
        [CLSCompliant(false)]
        public OpcException(OpcContext context, OpcStatusCode code, Exception inner)
            : this(context, new ServiceResultException((uint)code, inner)) { }

        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified result.
        /// </summary>
        /// <param name="result">
        /// The <see cref="OpcResult"/> value that indicates the reason the exception is thrown.
        /// </param>
        public OpcException(OpcResult result)
            : this(OpcContext.Empty, result) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified context and result.
        /// </summary>
        /// <param name="context">
        /// The additional diagnostics information for the exception.
        /// </param>
        /// <param name="result">
        /// The <see cref="OpcResult"/> value that indicates the reason the exception is thrown.
        /// </param>
        public OpcException(OpcContext context, OpcResult result)
            : this(context, new ServiceResultException(ContainerUnwrapper.ContentOrDefault<ServiceResult>(result))) {

            // Keeps the caller's result object itself rather than the one rebuilt from the wrapped
            // exception by the chained constructor, so Result returns the same instance that was
            // passed in.
            _result = result;
        }
        #endregion
        #region Constructors (OPC)
        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified context, status code and service kind.
        /// </summary>
        /// <param name="context">
        /// The additional diagnostics information for the exception.
        /// </param>
        /// <param name="code">
        /// The <see cref="StatusCode"/> value that indicates the reason the exception is thrown.
        /// </param>
        /// <param name="forwardState">
        /// The optional <see cref="ServiceKind"/> value.
        /// </param>
        [CLSCompliant(false)]
        internal OpcException(OpcContext context, StatusCode code, ServiceKind? forwardState)
            : this(context, new ServiceResultException((ServiceResult)code), forwardState) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified exception.
        /// </summary>
        /// <param name="exception">
        /// The <see cref="Exception"/> value that indicates the reason the exception is thrown.
        /// </param>
        internal OpcException(ServiceResultException exception)
            : this(OpcContext.Empty, exception) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified context and exception.
        /// </summary>
        /// <param name="context">
        /// The additional diagnostics information for the exception.
        /// </param>
        /// <param name="exception">
        /// The <see cref="Exception"/> value that indicates the reason the exception is thrown.
        /// </param>
        internal OpcException(OpcContext context, ServiceResultException exception)
            : this(context, exception, null) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified context, exception and service kind.
        /// </summary>
        /// <param name="context">
        /// The additional diagnostics information for the exception.
        /// </param>
        /// <param name="exception">
        /// The <see cref="Exception"/> value that indicates the reason the exception is thrown.
        /// </param>
        /// <param name="forwardState">
        /// The optional <see cref="ServiceKind"/> value.
        /// </param>
        internal OpcException(OpcContext context, ServiceResultException exception, ServiceKind? forwardState)
            : this(context, exception, forwardState, null) { }
        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> with the specified context, exception, service kind
        /// and inner exception.
        /// </summary>
        /// <param name="context">
        /// The additional diagnostics information for the exception.
        /// </param>
        /// <param name="exception">
        /// The <see cref="Exception"/> value that indicates the reason the exception is thrown.
        /// </param>
        /// <param name="forwardState">
        /// The optional <see cref="ServiceKind"/> value.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception, or <c>null</c> reference if no inner exception
        /// is specified.
        /// </param>
        internal OpcException(OpcContext context, ServiceResultException exception, ServiceKind? forwardState, Exception inner)
            : base(OpcException.GetMessage(exception, forwardState), inner ?? OpcException.GetInnerException(context, exception, forwardState)) {

            // A null context is replaced with the empty context, so Context never returns null.
            _context = context ?? OpcContext.Empty;

            // The base constructor call has already read the exception to build the message and
            // inner exception, so this check runs only after that.
            ArgumentValidator.NotNull(exception, nameof(exception), false);

            _exception = exception;

            // Result is set only when the wrapped exception carries one; otherwise it stays null
            // and Message and StackTrace fall back to the plain exception data.
            if (_exception.Result != null)
            {
                _result = new OpcResult(_exception.Result, forwardState);
            }

            _forwardState = forwardState;
        }
        #endregion
        #region Constructors (Serialization)
        /// <summary>
        /// Creates an instance of an <see cref="OpcException"/> from serialization data.
        /// </summary>
        /// <param name="info">
        /// The instance of <see cref="SerializationInfo"/> with serializaed data.
        /// </param>
        /// <param name="context">
        /// The instance of <see cref="StreamingContext"/> that specifies the serialized state.
        /// </param>
        protected OpcException(SerializationInfo info, StreamingContext context)
            : base(info, context) {

            // The serialization fields are read under the same names that GetObjectData writes.
            ArgumentValidator.NotNull(info, nameof(info), false);

            uint code = info.GetUInt32("Code");
            string message = info.GetString("Message");

            // ForwardState is read only when IsForwarded is true, because GetObjectData omits it
            // otherwise.
            if (info.GetBoolean("IsForwarded"))
            {
                _forwardState = (ServiceKind)info.GetInt32("ForwardState");
            }

            // Only the code and message are restored; the inner ServiceResultException and context
            // are not serialized, so Context stays null after deserialization.
            _exception = new ServiceResultException(code, message);

            if (_exception.Result != null)
            {
                _result = new OpcResult(_exception.Result, _forwardState);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the <see cref="OpcStatusCode" /> value indicating the error that occurred.
        /// </summary>
        [CLSCompliant(false)]
        public OpcStatusCode Code
        {
            // Gives the full raw status code cast to the enum; the low bits are kept here, unlike
            // in GetMessage.
            get => (OpcStatusCode)_exception.StatusCode;
        }
        #endregion
        #region Explicit Interface Properties
        /// <summary>
        /// Gets the current <see cref="ServiceResultException"/>.
        /// </summary>
        /// <return>
        /// The current <see cref="ServiceResultException"/>.
        /// </return>
        ServiceResultException IOpcContainer<ServiceResultException>.Content
        {
            get => _exception;
        }

        /// <summary>
        /// Gets the current <see cref="ServiceResultException"/>.
        /// </summary>
        /// <return>
        /// The current <see cref="ServiceResultException"/>.
        /// </return>
        object IOpcContainer.Content
        {
            get => _exception;
        }
        #endregion
        #region Properties (Exceptions)
        /// <summary>
        /// Context is never null for instances built through the normal constructors.
        /// </summary>
        public OpcContext Context
        {
            get => _context;
        }

        public override IDictionary Data
        {
            // The base dictionary is used whenever it is not null, so the wrapped exception's data
            // is only a fallback.
            get => base.Data ?? _exception.Data;
        }

        /// <summary>
        /// Gets the unmapped <see cref="OpcStatusCode"/> code returned by the server.
        /// </summary>
        [CLSCompliant(false)]
        public uint ErrorCode
        {
            get => _exception.StatusCode;
        }

        public override string HelpLink
        {
            // The getter prefers the base value; the setter writes to both so the two stay in
            // step.
            get => base.HelpLink ?? _exception.HelpLink;
            set
            {
                base.HelpLink = value;
                _exception.HelpLink = value;
            }
        }

        /// <summary>
        /// Computed once and cached, so changes to the result after first access are not reflected.
        /// </summary>
        public override string Message
        {
            get
            {
                if (_message == null)
                {
                    _message = this.ObtainMessage();
                }
                return _message;
            }
        }

        public OpcResult Result
        {
            get => _result;
        }

        public override string Source
        {
            // Same pattern as HelpLink: the base value wins, and setting updates both exceptions.
            get => base.Source ?? _exception.Source;
            set
            {
                base.Source = value;
                _exception.Source = value;
            }
        }

        public override string StackTrace
        {
            // Cached after the first access; the trace is therefore captured as it was when first
            // read.
            get
            {
                if (_stackTrace == null)
                {
                    _stackTrace = this.GetStackTraceForDisplay();
                }
                return _stackTrace;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// A nested ServiceResultException is wrapped in OpcException so the whole inner chain uses
        /// this type and keeps the same context and forward state.
        /// </summary>
        private static Exception GetInnerException(OpcContext context, ServiceResultException exception, ServiceKind? forwardState)
        {
            if (exception.InnerException is ServiceResultException innerException)
            {
                return new OpcException(context, innerException, forwardState);
            }

            return exception.InnerException;
        }

        private static string GetMessage(ServiceResultException exception, ServiceKind? forwardState)
        {
            // The stack usually puts the symbolic id or status name into Message, which carries no
            // more meaning than the code itself.
            string text = exception.Message;

            // next check if the text is a symbolic id or the status code name
            string statusCodeName = StatusCodes.GetBrowseName(exception.StatusCode & 0xFFFF0000u);

            // The status name is looked up with the low 16 bits masked off, so a code that carries
            // extra bits still matches its plain name.
            if (string.IsNullOrEmpty(text) || text == exception.SymbolicId || text == statusCodeName)
            {
                OpcStatusCode code = (OpcStatusCode)exception.StatusCode;

                string codeDescription = OpcExceptionUtility.FormatMessage(forwardState, code);

                // When no formatted description exists, the original text is kept, even if it is
                // empty.
                if (codeDescription != null)
                {
                    text = codeDescription;
                }
            }

            return text;
        }

        /// <summary>
        /// OPC UA ServiceResultException, reports Message already with
        /// the message made to the LocalizedText by the UA stack, which
        /// is the string version of the status code (symbolic ID). In favor
        /// of a better text, we use the description from the result, if it exists.
        /// </summary>
        private string ObtainMessage()
        {
            // GetBaseResult is taken so the description comes from the innermost result.
            OpcResult result = _result?.GetBaseResult();

            string thisMessage = base.Message;
            string resultMessage = result?.Description?.Value;

            if (resultMessage != null)
            {
                // Identical texts (case ignored) are not repeated; the base message is returned on
                // its own.
                if (string.Equals(thisMessage, resultMessage, StringComparison.OrdinalIgnoreCase))
                {
                    resultMessage = null;
                }
                else
                {
                    // Trailing periods and colons are trimmed before joining, to avoid doubled
                    // punctuation in the combined text.
                    thisMessage = thisMessage?.TrimEnd('.', ':');
                }
            }
            // If the base message already ends with the description, it is returned as is. This
            // path assumes thisMessage is not null whenever resultMessage is not null.
            if (resultMessage == null || thisMessage.EndsWith(resultMessage))
            {
                return thisMessage;
            }

            // Combines both texts through a resource format string, for example a message with the
            // description appended.
            return string.Format(Resources.Default.MSG_ExceptionMessageContext, thisMessage, resultMessage);
        }
        /// <summary>
        /// Default stack trace will be from server, if there exists some addition information,
        /// we will use it.
        /// </summary>
        private string GetStackTraceForDisplay()
        {
            // Addition holds the server-side diagnostic text; its first line is skipped below.
            string addition = _result?.GetBaseResult()?.Addition;

            var builder = new StringBuilder();

            if (!string.IsNullOrEmpty(addition))
            {
                int lineNumber = 0;
                using (var reader = new StringReader(addition))
                {
                    string line = reader.ReadLine();

                    while (line != null)
                    {
                        // Line 0 is dropped; later lines lose leading dashes and a single leading
                        // '>' marker, so "--> at X" becomes " at X".
                        if (lineNumber > 0)
                        {
                            line = line.TrimStart('-');

                            if (line.StartsWith(">"))
                            {
                                line = line.Substring(1);
                            }

                            builder.AppendLine(line);
                        }
                        line = reader.ReadLine();
                        lineNumber++;
                    }
                }
            }

            // still append this stack for ease of troubleshooting.
            builder.Append(_exception.StackTrace);
            // The local trace of this exception is appended after the server lines and the wrapped
            // exception's trace.
            builder.Append(new StackTrace(this, true).ToString());

            // TrimEnd removes the trailing newline left by the last appended line.
            return builder.ToString().TrimEnd();
        }

        /// <summary>
        /// A ServiceResultException at the root is wrapped as OpcException, keeping the type and
        /// context; any other root exception is returned unchanged.
        /// </summary>
        public override Exception GetBaseException()
        {
            Exception exception = _exception.GetBaseException();

            if (exception is ServiceResultException innerException)
            {
                return new OpcException(Context, innerException);
            }

            return exception;
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            ArgumentValidator.NotNull(info, nameof(info), false);

            base.GetObjectData(info, context);

            // Code is stored through the OpcStatusCode enum, while the constructor reads it back
            // with GetUInt32.
            info.AddValue("Code", Code);
            // Message is added only when the base data has no Message entry, so a second AddValue
            // with that name is never made.
            if (info.GetString("Message") == null)
            {
                info.AddValue("Message", Message);
            }
            // The flag is always written so the deserializing constructor knows whether
            // ForwardState is present.
            info.AddValue("IsForwarded", _forwardState.HasValue);
            if (_forwardState.HasValue)
            {
                info.AddValue("ForwardState", (int)_forwardState.Value);
            }
        }

        public override string ToString()
        {
            var builder = new StringBuilder();

            builder.Append(this.GetType().FullName);
            builder.Append(": ");
            builder.Append(this.Message);

            // Uses the overridden StackTrace, which includes server lines from Addition.
            string stackTrace = this.StackTrace;

            if (!string.IsNullOrEmpty(stackTrace))
            {
                builder.AppendLine();
                builder.Append(stackTrace);
            }

            return builder.ToString();
        }
        #endregion
        #region Methods (Internal)
        /// <summary>
        /// Returns a new exception rather than changing this one, because InnerException cannot be
        /// changed after construction.
        /// </summary>
        internal OpcException WithInnerExceptions(IEnumerable<Exception> exceptions)
        {
            Exception[] array = exceptions?.ToArray();

            // A null or empty sequence returns this instance itself.
            if (array == null || array.Length == 0)
            {
                return this;
            }

            Exception inner = this.InnerException;

            if (inner == null)
            {
                // One extra exception becomes the inner exception directly; more than one becomes
                // an AggregateException.
                if (array.Length == 1)
                {
                    inner = array[0];
                }
                else
                {
                    inner = new AggregateException(array);
                }
            }
            else
            {
                // An existing inner exception is kept first in the aggregate, ahead of the new
                // ones.
                inner = new AggregateException(
                    new Exception[] { inner }.Concat(array));
            }

            // Reuses the same wrapped exception and forward state, so code, message and result
            // match the original.
            return new OpcException(this.Context, _exception, _forwardState, inner);
        }
        #endregion
    }
}
