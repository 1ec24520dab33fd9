// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Globalization;
using System.Text;

namespace Opc.Ua
{
    /// <summary>The result of a service or an operation: a status code with its symbolic id, text, additional info and inner result.</summary>
    public partial class ServiceResult
    {
        #region Constructors
        public ServiceResult(StatusCode code) : this(code, null, null, null, null, null) { }

        public ServiceResult(uint code) : this(new StatusCode(code)) { }

        public ServiceResult(StatusCode code, LocalizedText localizedText) : this(code, null, null, localizedText, null, null) { }

        public ServiceResult(StatusCode code, ServiceResult innerResult) : this(code, null, null, null, null, innerResult) { }

        public ServiceResult(StatusCode code, string symbolicId, string namespaceUri) : this(code, symbolicId, namespaceUri, null, null, null) { }

        public ServiceResult(StatusCode code, string symbolicId, string namespaceUri, LocalizedText localizedText) : this(code, symbolicId, namespaceUri, localizedText, null, null) { }

        public ServiceResult(StatusCode code, string symbolicId, string namespaceUri, LocalizedText localizedText, string additionalInfo, ServiceResult innerResult)
        {
            m_code = code;
            m_symbolicId = symbolicId;
            m_namespaceUri = namespaceUri;
            m_localizedText = localizedText;
            m_additionalInfo = additionalInfo;
            m_innerResult = innerResult;
        }

        public ServiceResult(Exception exception) : this(exception, StatusCodes.BadUnexpectedError) { }

        public ServiceResult(StatusCode code, Exception exception) : this(exception, code.Code) { }

        public ServiceResult(Exception exception, uint defaultCode) : this(exception, defaultCode, null, null, null) { }

        /// <summary>Makes a result from an exception; a ServiceResultException gives its own code, other exceptions the default code.</summary>
        public ServiceResult(Exception exception, uint defaultCode, string symbolicId, string namespaceUri, LocalizedText localizedText)
        {
            if (exception is ServiceResultException sre)
            {
                m_code = sre.StatusCode;
                m_symbolicId = symbolicId ?? sre.SymbolicId;
                m_namespaceUri = namespaceUri ?? sre.NamespaceUri;
                m_localizedText = localizedText ?? sre.LocalizedText;
                m_additionalInfo = sre.AdditionalInfo;
                m_innerResult = sre.InnerResult;
            }
            else
            {
                m_code = defaultCode;
                m_symbolicId = symbolicId;
                m_namespaceUri = namespaceUri;
                m_localizedText = localizedText ?? (exception is not null ? new LocalizedText(exception.Message) : null);
                m_additionalInfo = exception?.ToString();
                if (exception?.InnerException is not null) m_innerResult = new ServiceResult(exception.InnerException, defaultCode);
            }
        }
        #endregion

        #region Properties
        public static ServiceResult Good { get; } = new ServiceResult(StatusCodes.Good);

        public StatusCode StatusCode => m_code;

        public uint Code => m_code.Code;

        public string SymbolicId => m_symbolicId ?? StatusCodes.GetBrowseName(m_code.CodeBits);

        public string NamespaceUri => m_namespaceUri;

        public LocalizedText LocalizedText => m_localizedText;

        public string AdditionalInfo => m_additionalInfo;

        public ServiceResult InnerResult => m_innerResult;
        #endregion

        #region Static Methods
        public static ServiceResult Create(uint code, string format, params object[] args)
            => new ServiceResult(code, null, null, new LocalizedText(Format(format, args)), null, null);

        public static ServiceResult Create(StatusCode code, TranslationInfo translation)
            => new ServiceResult(code, null, null, new LocalizedText(translation), null, null);

        public static ServiceResult Create(Exception e, uint defaultCode, string format, params object[] args)
        {
            if (e is ServiceResultException && format is null) return new ServiceResult(e, defaultCode);
            ServiceResult inner = e is not null ? new ServiceResult(e, defaultCode) : null;
            uint code = e is ServiceResultException sre ? sre.StatusCode : defaultCode;
            return new ServiceResult(code, null, null, new LocalizedText(Format(format, args)), e?.ToString(), inner);
        }

        public static ServiceResult Create(Exception e, TranslationInfo translation, uint defaultCode)
        {
            uint code = e is ServiceResultException sre ? sre.StatusCode : defaultCode;
            return new ServiceResult(code, null, null, new LocalizedText(translation), e?.ToString(), e is not null ? new ServiceResult(e, defaultCode) : null);
        }

        public static bool IsGood(ServiceResult status) => status is null || StatusCode.IsGood(status.m_code);
        public static bool IsNotGood(ServiceResult status) => status is not null && StatusCode.IsNotGood(status.m_code);
        public static bool IsUncertain(ServiceResult status) => status is not null && StatusCode.IsUncertain(status.m_code);
        public static bool IsNotUncertain(ServiceResult status) => status is null || StatusCode.IsNotUncertain(status.m_code);
        public static bool IsBad(ServiceResult status) => status is not null && StatusCode.IsBad(status.m_code);
        public static bool IsNotBad(ServiceResult status) => status is null || StatusCode.IsNotBad(status.m_code);

        internal static string Format(string format, object[] args)
        {
            if (format is null) return null;
            // Missing arguments and a format string that string.Format rejects both give the
            // format text back unchanged, so braces in it stay as written. string.Format itself
            // throws in those cases: ArgumentNullException for null arguments and FormatException
            // for a bad format string.
            if (args is null || args.Length == 0) return format;
            try { return string.Format(CultureInfo.InvariantCulture, format, args); }
            catch (FormatException) { return format; }
        }
        #endregion

        #region Conversions and Formatting
        public static implicit operator ServiceResult(StatusCode code) => new ServiceResult(code);
        public static implicit operator ServiceResult(uint code) => new ServiceResult(code);

        public override string ToString()
        {
            StringBuilder text = new StringBuilder(m_code.ToString());
            if (!string.IsNullOrEmpty(m_localizedText?.Text)) text.Append(" '").Append(m_localizedText.Text).Append('\'');
            return text.ToString();
        }

        /// <summary>The result with its additional info and all inner results.</summary>
        public string ToLongString()
        {
            StringBuilder text = new StringBuilder();
            text.Append("Id: ").Append(m_code.ToString());
            if (!string.IsNullOrEmpty(m_localizedText?.Text)) text.AppendLine().Append("Description: ").Append(m_localizedText.Text);
            if (!string.IsNullOrEmpty(m_additionalInfo)) text.AppendLine().Append(m_additionalInfo);
            if (m_innerResult is not null) text.AppendLine().Append("===").AppendLine().Append(m_innerResult.ToLongString());
            return text.ToString();
        }
        #endregion

        #region Private Fields
        private StatusCode m_code;
        private string m_symbolicId;
        private string m_namespaceUri;
        private LocalizedText m_localizedText;
        private string m_additionalInfo;
        private ServiceResult m_innerResult;
        #endregion
    }

    /// <summary>An exception that carries a service result.</summary>
    [Serializable]
    public partial class ServiceResultException : Exception
    {
        #region Constructors
        public ServiceResultException() : base("Unknown error.") { m_result = new ServiceResult(StatusCodes.Bad); }

        public ServiceResultException(string message) : base(message) { m_result = new ServiceResult(StatusCodes.Bad, new LocalizedText(message)); }

        public ServiceResultException(string message, Exception e) : base(message, e) { m_result = new ServiceResult(StatusCodes.Bad, new LocalizedText(message)); }

        public ServiceResultException(Exception e, uint defaultCode) : base(e?.Message, e) { m_result = new ServiceResult(e, defaultCode); }

        public ServiceResultException(uint statusCode) : base(StatusCodes.GetBrowseName(statusCode)) { m_result = new ServiceResult(statusCode); }

        public ServiceResultException(uint statusCode, string message) : base(message) { m_result = new ServiceResult(statusCode, new LocalizedText(message)); }

        public ServiceResultException(uint statusCode, Exception e) : base(e?.Message, e) { m_result = new ServiceResult(e, statusCode); }

        public ServiceResultException(uint statusCode, string message, Exception e) : base(message, e) { m_result = new ServiceResult(statusCode, null, null, new LocalizedText(message), e?.ToString(), null); }

        public ServiceResultException(ServiceResult status) : base(GetMessage(status)) { m_result = status ?? new ServiceResult(StatusCodes.Bad); }
        #endregion

        #region Properties
        public uint StatusCode => m_result.Code;

        public ServiceResult Result => m_result;

        public string SymbolicId => m_result.SymbolicId;

        public string NamespaceUri => m_result.NamespaceUri;

        public LocalizedText LocalizedText => m_result.LocalizedText;

        public string AdditionalInfo => m_result.AdditionalInfo;

        public ServiceResult InnerResult => m_result.InnerResult;
        #endregion

        #region Static Methods
        public static ServiceResultException Create(uint code, string format, params object[] args)
            => new ServiceResultException(code, ServiceResult.Format(format, args));

        public static ServiceResultException Create(uint code, Exception e, string format, params object[] args)
            => new ServiceResultException(code, ServiceResult.Format(format, args), e);

        private static string GetMessage(ServiceResult status)
        {
            if (status is null) return "Unknown error.";
            return !string.IsNullOrEmpty(status.LocalizedText?.Text) ? status.LocalizedText.Text : status.StatusCode.ToString();
        }
        #endregion

        public override string ToString() => Message + Environment.NewLine + m_result.ToLongString();

        private readonly ServiceResult m_result;
    }
}
