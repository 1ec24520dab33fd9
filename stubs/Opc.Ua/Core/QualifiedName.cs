// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Globalization;

namespace Opc.Ua
{
    /// <summary>A name qualified by a namespace index; its text form is "index:name" (no prefix for namespace 0).</summary>
    public partial class QualifiedName : IComparable, IEquatable<QualifiedName>, IFormattable
    {
        public QualifiedName() { }

        public QualifiedName(string name) : this(name, 0) { }

        public QualifiedName(string name, ushort namespaceIndex)
        {
            m_name = name;
            m_namespaceIndex = namespaceIndex;
        }

        public QualifiedName(QualifiedName value)
        {
            if (value is null) throw new ArgumentNullException(nameof(value));
            m_name = value.m_name;
            m_namespaceIndex = value.m_namespaceIndex;
        }

        public static QualifiedName Null { get; } = new QualifiedName();

        public ushort NamespaceIndex => m_namespaceIndex;

        public string Name => m_name;

        /// <summary>An object the caller attaches to the name (not part of its value).</summary>
        public object Handle { get; set; }

        public static bool IsNull(QualifiedName value) => value is null || (value.m_namespaceIndex == 0 && string.IsNullOrEmpty(value.m_name));

        /// <summary>Parses "index:name"; text without a numeric prefix is a name in namespace 0.</summary>
        public static QualifiedName Parse(string text)
        {
            if (string.IsNullOrEmpty(text)) return Null;
            int sep = text.IndexOf(':');
            if (sep > 0 && ushort.TryParse(text.Substring(0, sep), NumberStyles.None, CultureInfo.InvariantCulture, out ushort ns))
                return new QualifiedName(text.Substring(sep + 1), ns);
            return new QualifiedName(text, 0);
        }

        public static QualifiedName Create(string name, string namespaceUri, NamespaceTable namespaceTable)
        {
            // A null table, or a namespace URI that the table does not hold, gives namespace 0 in
            // this stub, where the OPC UA stack throws a ServiceResultException.
            int index = namespaceTable is not null ? namespaceTable.GetIndex(namespaceUri) : -1;
            return new QualifiedName(name, (ushort)Math.Max(index, 0));
        }

        public int CompareTo(object obj)
        {
            QualifiedName other = obj as QualifiedName;
            if (other is null) return IsNull(this) ? 0 : 1;
            if (m_namespaceIndex != other.m_namespaceIndex) return m_namespaceIndex.CompareTo(other.m_namespaceIndex);
            return string.CompareOrdinal(m_name, other.m_name);
        }

        public bool Equals(QualifiedName other) => CompareTo(other) == 0;

        public override bool Equals(object obj) => (obj is null || obj is QualifiedName) && CompareTo(obj) == 0;

        public override int GetHashCode() => (m_name ?? "").GetHashCode() ^ m_namespaceIndex;

        public static bool operator ==(QualifiedName value1, QualifiedName value2)
            => ReferenceEquals(value1, null) ? IsNull(value2) : value1.Equals(value2);

        public static bool operator !=(QualifiedName value1, QualifiedName value2) => !(value1 == value2);

        public static implicit operator QualifiedName(string name) => new QualifiedName(name);

        public override string ToString() => m_namespaceIndex == 0 ? m_name ?? "" : m_namespaceIndex.ToString(CultureInfo.InvariantCulture) + ":" + m_name;

        public string ToString(string format, IFormatProvider formatProvider) => ToString();

        private string m_name;
        private ushort m_namespaceIndex;
    }

    /// <summary>Text with its locale; it may carry the translation info (key and arguments) it was made from.</summary>
    public partial class LocalizedText : IEquatable<LocalizedText>, IFormattable
    {
        public LocalizedText(string text) : this(null, null, text) { }

        public LocalizedText(string locale, string text) : this(null, locale, text) { }

        public LocalizedText(string key, string locale, string text)
        {
            m_key = key;
            m_locale = locale;
            m_text = text;
        }

        public LocalizedText(string key, string locale, string text, params object[] args)
            : this(new TranslationInfo(key, locale, text, args)) { }

        public LocalizedText(TranslationInfo translationInfo)
        {
            if (translationInfo is not null)
            {
                m_key = translationInfo.Key;
                m_locale = translationInfo.Locale;
                m_text = ServiceResult.Format(translationInfo.Text, translationInfo.Args);
                m_translationInfo = translationInfo;
            }
        }

        public LocalizedText(LocalizedText value)
        {
            if (value is null) throw new ArgumentNullException(nameof(value));
            m_key = value.m_key;
            m_locale = value.m_locale;
            m_text = value.m_text;
            m_translationInfo = value.m_translationInfo;
        }

        public static LocalizedText Null { get; } = new LocalizedText(null, null, null);

        public string Locale => m_locale;

        public string Text => m_text;

        public string Key => m_key;

        public TranslationInfo TranslationInfo { get => m_translationInfo; set => m_translationInfo = value; }

        public static bool IsNullOrEmpty(LocalizedText value) => value is null || string.IsNullOrEmpty(value.m_text);

        public bool Equals(LocalizedText other)
            => !ReferenceEquals(other, null) && string.Equals(m_locale ?? "", other.m_locale ?? "", StringComparison.Ordinal) && string.Equals(m_text ?? "", other.m_text ?? "", StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is null ? IsNullOrEmpty(this) && string.IsNullOrEmpty(m_locale) : Equals(obj as LocalizedText);

        public override int GetHashCode() => (m_text ?? "").GetHashCode() ^ (m_locale ?? "").GetHashCode();

        public static bool operator ==(LocalizedText value1, LocalizedText value2)
            => ReferenceEquals(value1, null) ? ReferenceEquals(value2, null) || value2.Equals(null) : value1.Equals((object)value2);

        public static bool operator !=(LocalizedText value1, LocalizedText value2) => !(value1 == value2);

        public static implicit operator LocalizedText(string text) => new LocalizedText(text);

        public override string ToString() => m_text ?? "";

        public string ToString(string format, IFormatProvider formatProvider) => ToString();

        private string m_key;
        private string m_locale;
        private string m_text;
        private TranslationInfo m_translationInfo;
    }

    /// <summary>What a text is made from: a key, a locale, a format text and its arguments.</summary>
    public partial class TranslationInfo
    {
        public TranslationInfo() { }

        public TranslationInfo(string key, string locale, string text)
        {
            Key = key;
            Locale = locale;
            Text = text;
        }

        public TranslationInfo(string key, string locale, string format, params object[] args) : this(key, locale, format)
        {
            Args = args;
        }

        public string Key { get; set; }

        public string Locale { get; set; }

        public string Text { get; set; }

        public object[] Args { get; set; }
    }
}
