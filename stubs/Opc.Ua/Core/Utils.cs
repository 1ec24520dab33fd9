// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Opc.Ua
{
    /// <summary>Helpers: tracing, time base, cloning and comparing values, paths and certificate names.</summary>
    public static partial class Utils
    {
        /// <summary>The trace categories.</summary>
        public static class TraceMasks
        {
            public const int None = 0;
            public const int Error = 0x1;
            public const int Information = 0x2;
            public const int StackTrace = 0x4;
            public const int Service = 0x8;
            public const int ServiceDetail = 0x10;
            public const int Operation = 0x20;
            public const int OperationDetail = 0x40;
            public const int StartStop = 0x80;
            public const int ExternalSystem = 0x100;
            public const int Security = 0x200;
            public const int All = 0x7FFFFFFF;
        }

        /// <summary>The start of OPC UA time (1601-01-01 UTC).</summary>
        public static readonly DateTime TimeBase = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public const string UriSchemeOpcTcp = "opc.tcp";

        /// <summary>The URLs of a discovery server on the local machine.</summary>
        public static readonly string[] DiscoveryUrls = { "opc.tcp://localhost:4840" };

        /// <summary>The categories written to the trace listeners.</summary>
        public static int TraceMask { get; set; } = TraceMasks.Error | TraceMasks.Information | TraceMasks.StartStop | TraceMasks.ExternalSystem | TraceMasks.Security;

        #region Trace
        public static void Trace(string format, params object[] args) => Trace(TraceMasks.Information, format, args);

        public static void Trace(int traceMask, string format, params object[] args)
        {
            Write(traceMask, ServiceResult.Format(format, args));
        }

        public static void Trace(Exception e, string format, params object[] args)
        {
            var message = new StringBuilder(ServiceResult.Format(format, args));
            for (Exception inner = e; inner is not null; inner = inner.InnerException)
                message.AppendLine().Append(inner is ServiceResultException sre ? sre.Result.ToLongString() : inner.GetType().Name + ": " + inner.Message);
            Write(TraceMasks.Error, message.ToString());
        }

        private static void Write(int traceMask, string message)
        {
            if ((TraceMask & traceMask) == 0) return;
            // In this stub, messages go only to the System.Diagnostics.Trace listeners, each
            // prefixed with the local time, whereas the stack's Utils can also send its trace
            // output to a log file.
            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:HH:mm:ss.fff} {1}", DateTime.Now, message));
        }
        #endregion

        #region Values
        /// <summary>Throws when the value is null.</summary>
        public static void IfNull(object value, string name)
        {
            if (value is null) throw new ArgumentNullException(name);
        }

        /// <summary>A deep copy of a value of a built-in type, an array, a cloneable or an encodeable.</summary>
        public static object Clone(object value)
        {
            switch (value)
            {
                case null: return null;
                case string _: return value;
                case ValueType _: return value;
                case Array array:
                    Array copy = (Array)array.Clone();
                    if (!array.GetType().GetElementType().IsValueType)
                    {
                        var indexes = new int[array.Rank];
                        for (int i = 0; i < array.Length; i++)
                        {
                            int rest = i;
                            for (int d = array.Rank - 1; d >= 0; d--) { indexes[d] = rest % array.GetLength(d); rest /= array.GetLength(d); }
                            copy.SetValue(Clone(array.GetValue(indexes)), indexes);
                        }
                    }
                    return copy;
                case ICloneable cloneable: return cloneable.Clone();
                case NodeId nodeId: return new NodeId(nodeId);
                case ExpandedNodeId expanded: return new ExpandedNodeId(expanded);
                case QualifiedName name: return new QualifiedName(name);
                case LocalizedText text: return new LocalizedText(text);
                case DataValue dataValue: return new DataValue(dataValue) { WrappedValue = new Variant(Clone(dataValue.Value), dataValue.WrappedValue.TypeInfo) };
                case ExtensionObject extension: return new ExtensionObject(extension.TypeId, Clone(extension.Body));
                case IEncodeable encodeable:
                    byte[] buffer = BinaryEncoder.EncodeObject(encodeable, ServiceMessageContext.GlobalContext);
                    return BinaryDecoder.DecodeObject(buffer, encodeable.GetType(), ServiceMessageContext.GlobalContext);
                // Any other type is returned as the same instance in this stub, whereas the
                // stack's Utils.Clone throws NotSupportedException for a type it does not know how
                // to clone.
                default: return value;
            }
        }

        /// <summary>Compares two values; arrays element by element and encodeables by IsEqual.</summary>
        public static bool IsEqual(object value1, object value2) => Variant.ValueEquals(value1, value2);
        #endregion

        #region Platform and Paths
        public static bool IsRunningOnMono() => Type.GetType("Mono.Runtime") != null;

        /// <summary>Expands %Folder% prefixes (special folders or environment variables) in a path.</summary>
        public static string ReplaceSpecialFolderNames(string path)
        {
            if (string.IsNullOrEmpty(path) || path[0] != '%') return path;
            int end = path.IndexOf('%', 1);
            if (end < 0) return path;
            string name = path.Substring(1, end - 1);
            string folder = Enum.TryParse(name, true, out Environment.SpecialFolder special) ? Environment.GetFolderPath(special) : Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(folder)) return path;
            return Path.Combine(folder, path.Substring(end + 1).TrimStart('\\', '/'));
        }

        /// <summary>The full path of a file; relative paths are looked for in the current and the program folder. Null when it is not found.</summary>
        public static string GetAbsoluteFilePath(string filePath, bool checkCurrentDirectory, bool throwOnError, bool createAlways, bool writable = false)
        {
            string path = FindPath(filePath, checkCurrentDirectory, File.Exists);
            if (path is not null) return path;
            if (createAlways && !string.IsNullOrEmpty(filePath))
            {
                path = Path.GetFullPath(ToLocalPath(ReplaceSpecialFolderNames(filePath)));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.Create(path).Dispose();
                return path;
            }
            if (throwOnError) throw ServiceResultException.Create(StatusCodes.BadConfigurationError, "File does not exist: {0}", filePath);
            return null;
        }

        /// <summary>The full path of a directory; created when asked to. Null when it is not found.</summary>
        public static string GetAbsoluteDirectoryPath(string dirPath, bool checkCurrentDirectory, bool throwOnError, bool createAlways)
        {
            string path = FindPath(dirPath, checkCurrentDirectory, Directory.Exists);
            if (path is not null) return path;
            if (createAlways && !string.IsNullOrEmpty(dirPath))
            {
                path = Path.GetFullPath(ToLocalPath(ReplaceSpecialFolderNames(dirPath)));
                Directory.CreateDirectory(path);
                return path;
            }
            if (throwOnError) throw ServiceResultException.Create(StatusCodes.BadConfigurationError, "Directory does not exist: {0}", dirPath);
            return null;
        }

        private static string ToLocalPath(string path) => path.Replace('\\', Path.DirectorySeparatorChar);

        private static string FindPath(string path, bool checkCurrentDirectory, Func<string, bool> exists)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = ToLocalPath(ReplaceSpecialFolderNames(path));
            if (Path.IsPathRooted(path)) return exists(path) ? path : null;
            if (checkCurrentDirectory && exists(Path.GetFullPath(path))) return Path.GetFullPath(path);
            string candidate = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            return exists(candidate) ? Path.GetFullPath(candidate) : null;
        }
        #endregion

        #region Certificates
        /// <summary>Splits a distinguished name ("CN=a, O=b") into its "key=value" parts.</summary>
        public static List<string> ParseDistinguishedName(string name)
        {
            var fields = new List<string>();
            if (string.IsNullOrEmpty(name)) return fields;
            var field = new StringBuilder();
            bool quoted = false;
            foreach (char ch in name)
            {
                if (ch == '"') quoted = !quoted;
                if (!quoted && (ch == ',' || ch == '/' || ch == ';'))
                {
                    if (field.ToString().Trim().Length > 0) fields.Add(NormalizeField(field.ToString()));
                    field.Clear();
                    continue;
                }
                field.Append(ch);
            }
            if (field.ToString().Trim().Length > 0) fields.Add(NormalizeField(field.ToString()));
            return fields;
        }

        private static string NormalizeField(string field)
        {
            int sep = field.IndexOf('=');
            if (sep < 0) return field.Trim();
            return field.Substring(0, sep).Trim().ToUpperInvariant() + "=" + field.Substring(sep + 1).Trim();
        }

        /// <summary>True when both names hold the same fields, in any order.</summary>
        public static bool CompareDistinguishedName(string name1, string name2)
        {
            if (string.Equals(name1, name2, StringComparison.Ordinal)) return true;
            return CompareFields(ParseDistinguishedName(name1), ParseDistinguishedName(name2));
        }

        public static bool CompareDistinguishedName(X509Certificate2 certificate, List<string> parsedName)
            => certificate is not null && CompareFields(ParseDistinguishedName(certificate.Subject), parsedName);

        private static bool CompareFields(List<string> fields1, List<string> fields2)
        {
            if (fields1 is null || fields2 is null || fields1.Count != fields2.Count) return false;
            var sorted1 = new List<string>(fields1);
            var sorted2 = new List<string>(fields2);
            sorted1.Sort(StringComparer.OrdinalIgnoreCase);
            sorted2.Sort(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < sorted1.Count; i++)
                if (!string.Equals(sorted1[i], sorted2[i], StringComparison.OrdinalIgnoreCase)) return false;
            return true;
        }

        /// <summary>The first URI in the subject alternative name of the certificate; null when there is none.</summary>
        public static string GetApplicationUriFromCertificate(X509Certificate2 certificate)
        {
            foreach (KeyValuePair<int, string> name in GetAlternativeNames(certificate))
                if (name.Key == 6) return name.Value;
            return null;
        }

        /// <summary>The DNS names and IP addresses in the subject alternative name, else the CN of the subject.</summary>
        public static IList<string> GetDomainsFromCertficate(X509Certificate2 certificate)
        {
            var domains = new List<string>();
            foreach (KeyValuePair<int, string> name in GetAlternativeNames(certificate))
                if (name.Key == 2 || name.Key == 7) domains.Add(name.Value);
            if (domains.Count == 0 && certificate is not null)
            {
                foreach (string field in ParseDistinguishedName(certificate.Subject))
                    if (field.StartsWith("DC=", StringComparison.Ordinal)) domains.Add(field.Substring(3));
            }
            return domains;
        }

        /// <summary>Reads the general names (tag, text) of the subject alternative name extension (DER).</summary>
        private static IEnumerable<KeyValuePair<int, string>> GetAlternativeNames(X509Certificate2 certificate)
        {
            var names = new List<KeyValuePair<int, string>>();
            if (certificate is null) return names;
            foreach (X509Extension extension in certificate.Extensions)
            {
                if (extension.Oid?.Value != "2.5.29.17" && extension.Oid?.Value != "2.5.29.7") continue;
                byte[] data = extension.RawData;
                int position = 0;
                if (data.Length < 2 || data[position++] != 0x30) continue;
                int end = ReadDerLength(data, ref position) + position;
                while (position < end && position < data.Length)
                {
                    int tag = data[position++] & 0x1F;
                    int length = ReadDerLength(data, ref position);
                    if (position + length > data.Length) break;
                    if (tag == 6 || tag == 2) names.Add(new KeyValuePair<int, string>(tag, Encoding.ASCII.GetString(data, position, length)));
                    else if (tag == 7 && (length == 4 || length == 16))
                    {
                        byte[] address = new byte[length];
                        Array.Copy(data, position, address, 0, length);
                        names.Add(new KeyValuePair<int, string>(tag, new System.Net.IPAddress(address).ToString()));
                    }
                    position += length;
                }
            }
            return names;
        }

        private static int ReadDerLength(byte[] data, ref int position)
        {
            int length = data[position++];
            if ((length & 0x80) == 0) return length;
            int count = length & 0x7F;
            length = 0;
            for (int i = 0; i < count; i++) length = (length << 8) | data[position++];
            return length;
        }
        #endregion
    }
}
