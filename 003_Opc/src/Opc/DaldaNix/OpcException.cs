using Opc.Ua;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;

namespace Opc.DaldaNix {

    /// <summary>
    /// The base exception for all exceptions thrown by the API.
    /// </summary>
    [Serializable]
    public class OpcException : Exception, IOpcContainer<ServiceResultException> {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ServiceResultException _content;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcResult _result;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ServiceId? _serviceType;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _message;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _stackTrace;

        private readonly OpcContext _context;

        /// <summary>
        /// Creates an exception.
        /// </summary>
        public OpcException()
            : this(OpcContext.Empty) {
        }

        /// <summary>
        /// Creates an exception.
        /// </summary>
        /// <param name="context"></param>
        public OpcException(OpcContext context)
            : this(context, new ServiceResultException()) {
        }

        /// <summary>
        /// Creates an exception with a specified message.
        /// </summary>
        public OpcException(string message)
            : this(OpcContext.Empty, message) {
        }

        /// <summary>
        /// Creates an exception with a specified message.
        /// </summary>
        public OpcException(OpcContext context, string message)
            : this(context, new ServiceResultException(message)) {
        }

        /// <summary>
        /// Creates an exception with a specified status code and message.
        /// </summary>
        [CLSCompliant(false)]
        public OpcException(OpcStatusCode code)
            : this(OpcContext.Empty, code) {
        }

        /// <summary>
        /// Creates an exception with a specified status code and message.
        /// </summary>
        [CLSCompliant(false)]
        public OpcException(OpcContext context, OpcStatusCode code)
            : this(context, new ServiceResultException((uint)code)) {
        }

        /// <summary>
        /// Creates an exception with a specified status code and message.
        /// </summary>
        [CLSCompliant(false)]
        public OpcException(OpcStatusCode code, string message)
            : this(OpcContext.Empty, code, message) {
        }

        /// <summary>
        /// Creates an exception with a specified status code and message.
        /// </summary>
        [CLSCompliant(false)]
        public OpcException(OpcContext context, OpcStatusCode code, string message)
            : this(context, new ServiceResultException((uint)code, message)) {
        }

        /// <summary>
        /// Creates a exception with a specified status code, message and inner exception.
        /// </summary>
        [CLSCompliant(false)]
        public OpcException(OpcStatusCode code, string message, Exception inner)
            : this(OpcContext.Empty, code, message, inner) {
        }

        /// <summary>
        /// Creates a exception with a specified status code, message and inner exception.
        /// </summary>
        [CLSCompliant(false)]
        public OpcException(OpcContext context, OpcStatusCode code, string message, Exception inner)
            : this(context, new ServiceResultException((uint)code, message, inner)) {
        }

        /// <summary>
        /// Creates a exception with a specified status code and inner exception.
        /// </summary>
        [CLSCompliant(false)]
        public OpcException(OpcStatusCode code, Exception inner)
            : this(OpcContext.Empty, code, inner) {
        }

        /// <summary>
        /// Creates a exception with a specified status code and inner exception.
        /// </summary>
        [CLSCompliant(false)]
        public OpcException(OpcContext context, OpcStatusCode code, Exception inner)
            : this(context, new ServiceResultException((uint)code, inner)) {
        }

        /// <summary>
        /// Creates an exception from an operation result object.
        /// </summary>
        public OpcException(OpcResult result)
            : this(OpcContext.Empty, result) {
        }

        /// <summary>
        /// Creates an exception from an operation result object.
        /// </summary>
        public OpcException(OpcContext context, OpcResult result)
            : this(context, new ServiceResultException(ContainerExtensions.GetContent<ServiceResult>((IOpcContainer<ServiceResult>)result))) {
            // Assigned after the chained constructor has already set _result from the content, so
            // the caller's own result object replaces that wrapper and is what Result returns.
            _result = result;
        }

        [CLSCompliant(false)]
        internal OpcException(OpcContext context, StatusCode code, ServiceId? serviceType)
            : this(context, new ServiceResultException((ServiceResult)code), serviceType) {
        }

        internal OpcException(OpcContext context, ServiceResultException content)
            : this(context, content, null) {
        }

        internal OpcException(OpcContext context, ServiceResultException content, ServiceId? serviceType)
            : this(context, content, serviceType, null) {
        }

        internal OpcException(OpcContext context, ServiceResultException content, ServiceId? serviceType, Exception inner)
            : base(OpcException.CoalesceMessage(content, serviceType), inner ?? OpcException.CoalesceInnerStore(context, content, serviceType)) {
            // A null context is replaced with OpcContext.Empty, so Context never returns null for
            // instances built through this constructor.
            _context = context ?? OpcContext.Empty;

            // Ensure the content payload is not null.
            Guard.ThrowIfNullDeep(content, "content", false);

            _content = content;

            // Proxy results to result wrapper object.
            if (_content.Result != null) {
                // The wrapper is created only when the content carries a result, so Result stays
                // null for content without one.
                _result = new OpcResult(_content.Result, serviceType);
            }

            _serviceType = serviceType;
        }

        /// <summary>
        /// Creates an exception from serialized data.
        /// </summary>
        protected OpcException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
            // Ensure the info parameter is not null.
            Guard.ThrowIfNullDeep(info, "info", false);

            // These keys must match the names written in GetObjectData; a renamed key makes
            // deserialization throw.
            uint code = info.GetUInt32("Code");
            string message = info.GetString("Message");

            // ServiceType is read only when HasServiceType was written as true, because
            // GetObjectData omits the ServiceType entry when there is no service type.
            if (info.GetBoolean("HasServiceType")) {
                _serviceType = (ServiceId)info.GetInt32("ServiceType");
            }

            // Only the code and message survive serialization, so the rebuilt content has no inner
            // exception, and the context field is left unset on this path.
            _content = new ServiceResultException(code, message);

            // Proxy results to result wrapper object.
            if (_content.Result != null) {
                _result = new OpcResult(_content.Result, _serviceType);
            }
        }

        private static Exception CoalesceInnerStore(OpcContext context, ServiceResultException content, ServiceId? serviceType) {
            // The inner exception renders another framework exception. Copy the
            // inner service status content and create a new status exception
            // object that encapsulates the service failure.
            if (content.InnerException is ServiceResultException inner) {
                // A nested service result exception is wrapped again as an OpcException, so every
                // level of the inner chain gets the same message lookup and the same service type.
                return new OpcException(context, inner, serviceType);
            }

            // Otherwise the inner store remains unmodified.
            return content.InnerException;
        }

        private static string CoalesceMessage(ServiceResultException content, ServiceId? serviceType) {
            string symbolName = content.Message;
            // The mask keeps only the upper 16 bits of the status code, e.g. 0x80340123 becomes
            // 0x80340000, so the symbolic name lookup ignores the lower bits of the code.
            string symbolicId = StatusCodes.GetBrowseName(content.StatusCode & 0xffff0000U);

            // Lookup the known error message for better error messages.
            if (string.IsNullOrEmpty(symbolName) || symbolName == content.SymbolicId || symbolName == symbolicId) {
                var statusCode = (OpcStatusCode)content.StatusCode;
                string originalStatusText = LocalizedTextResolver.GetStatusText(serviceType, statusCode);
                // If no localized text is found, the symbolic name stays as the message rather
                // than the message being left empty.
                if (originalStatusText != null) {
                    symbolName = originalStatusText;
                }
            }

            return symbolName;
        }



        /// <summary>
        /// Gets the inner exception, if any.
        /// </summary>
        public override Exception GetBaseException() {
            Exception content = _content.GetBaseException();
            if (content is ServiceResultException result) {
                // The innermost service failure is wrapped with this exception's context, so
                // callers of GetBaseException still receive an OpcException.
                return new OpcException(this.Context, result);
            }
            return content;
        }

        /// <summary>
        /// Called during serialization to obtain state object data.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            // Ensure the info parameter is not null.
            Guard.ThrowIfNullDeep(info, "info", false);

            base.GetObjectData(info, context);

            // Add the status code to the serialization information.
            info.AddValue("Code", this.Code);

            // Add the exception message to the serialization information.
            if (info.GetString("Message") == null) {
                info.AddValue("Message", this.Message);
            }

            // Always written, even when false, because the deserializing constructor reads this
            // flag unconditionally.
            info.AddValue("HasServiceType", _serviceType.HasValue);

            // Add the service type identifier to the serialization information.
            if (_serviceType.HasValue) {
                info.AddValue("ServiceType", (int)_serviceType.Value);
            }
        }

        /// <summary>
        /// Returns a string representation of the exception.
        /// </summary>
        public override string ToString() {

            // Prime the string builder.
            var sb = new StringBuilder();
            sb.Append(this.GetType().FullName);
            sb.Append(": ");
            sb.Append(this.Message);

            // Render stack trace if available.
            string stackTrace = this.StackTrace;
            // The StackTrace getter runs CoalesceStackTrace, which can include trace lines
            // reported by the server when the result carries them.
            if (stackTrace != null && stackTrace.Length > 0) {
                sb.AppendLine();
                sb.Append(stackTrace);
            }

            // Return the exception string.
            return sb.ToString();
        }

        /// <summary>
        /// Creates an aggregate exception from the current exception and the specified exception collection
        /// and returns a new exception object.
        /// </summary>
        internal OpcException WithInnerExceptions(IEnumerable<Exception> exceptions) {
            Exception[] items = exceptions != null ? exceptions.ToArray() : null;
            // A null or empty collection returns this same instance unchanged instead of a copy.
            if (items == null || items.Length == 0) {
                return this;
            }

            Exception outer = this.InnerException;
            if (outer == null) {
                // Take the first and only exception as the inner exception.
                outer = items.Length == 1 ? items[0] : (new AggregateException(items));
            }
            else {
                // Create an aggregate exception from the current inner exception and the specified original exceptions.
                outer = new AggregateException(new[] { outer }.Concat(items));
            }

            // Create a new status exception encapsulating the current information.
            return new OpcException(this.Context, _content, _serviceType, outer);
        }

        private string CoalesceMessage() {
            OpcResult baseResult = _result?.GetBaseResult();

            string message = base.Message;
            string baseDescription = baseResult?.Description?.Value;

            if (baseDescription != null) {
                // If the description matches the message, ignoring case, it is dropped so the text
                // is not repeated as "X: X".
                if (string.Equals(message, baseDescription, StringComparison.OrdinalIgnoreCase)) {
                    baseDescription = null;
                }
                else {
                    // A trailing period or colon is removed so the appended ": description" does
                    // not give "Failed.: reason".
                    message = message?.TrimEnd('.', ':');
                }
            }

            // A message that already ends with the description is returned unchanged, so repeated
            // wrapping does not grow the text.
            if (baseDescription == null || message.EndsWith(baseDescription)) {
                return message;
            }

            return $"{message}: {baseDescription}";
        }

        private string CoalesceStackTrace() {
            // Extracts and reformats the stack trace from a service fault exception if found.
            var builder = new StringBuilder();

            string addition = _result?.GetBaseResult()?.Addition;
            if (!string.IsNullOrEmpty(addition)) {
                // The first line of the addition is skipped, so a one-line addition adds no trace
                // lines at all.
                var lineNumber = 0;

                using (var reader = new StringReader(addition)) {
                    string line = reader.ReadLine();
                    while (line != null) {
                        if (lineNumber > 0) {
                            line = line.TrimStart('-');
                            // After the leading dashes are removed, one of four leading spaces is
                            // dropped, so the server lines sit at the three-space indent that .NET
                            // uses for "at" lines.
                            if (line.StartsWith("    ")) {
                                line = line.Substring(1);
                            }
                            builder.AppendLine(line);
                        }
                        line = reader.ReadLine();
                        lineNumber += 1;
                    }
                }
            }

            builder.Append(_content.StackTrace);
            builder.Append((new System.Diagnostics.StackTrace(this, true)).ToString());
            // Passing null trims all trailing whitespace, including the newline left by the last
            // appended line.
            return builder.ToString().TrimEnd((char[])null);
        }

        Opc.Ua.ServiceResultException IOpcContainer<Opc.Ua.ServiceResultException>.Content => _content;

        object IOpcContainer.Content => _content;

        /// <summary>
        /// Gets the operation status code for the exception.
        /// </summary>
        [CLSCompliant(false)]
        public OpcStatusCode Code => (OpcStatusCode)_content.StatusCode;

        public OpcContext Context => _context;

        /// <inheritdoc />
        public override IDictionary Data => base.Data ?? _content.Data;

        /// <summary>
        /// Gets the error code for the exception.
        /// </summary>
        [CLSCompliant(false)]
        public uint ErrorCode => _content.StatusCode;

        /// <inheritdoc />
        public override string HelpLink {
            get { return base.HelpLink ?? _content.HelpLink; }
            // The value is written to both the base exception and the wrapped content so they stay
            // the same.
            set { base.HelpLink = _content.HelpLink = value; }
        }

        /// <inheritdoc />
        public override string Message {
            get {
                // Cached on first use because coalescing can do lookups; an instance built through
                // WithInnerExceptions computes its own message again.
                if (_message == null) {
                    _message = CoalesceMessage();
                }
                return _message;
            }
        }

        /// <summary>
        /// Gets the object that contains detailed service result information.
        /// </summary>
        public OpcResult Result => _result;

        /// <inheritdoc />
        public override string Source {
            get { return base.Source ?? _content.Source; }
            set { base.Source = _content.Source = value; }
        }

        /// <inheritdoc />
        public override string StackTrace {
            get {
                if (_stackTrace == null) {
                    _stackTrace = CoalesceStackTrace();
                }
                return _stackTrace;
            }
        }

    }

}
