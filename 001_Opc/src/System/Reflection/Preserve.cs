/*
 * Declares an internal marker attribute and an assembly-level attribute that records a build date,
 * a build number and an optional build id.
 */
using System.Resources;

namespace System.Reflection {
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    internal sealed class PreserveAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    [Preserve]
    internal sealed class AssemblyBuildInfoAttribute : Attribute {
        [Preserve]
        public AssemblyBuildInfoAttribute(string buildDate, int buildNumber) {
            // The date must be in the round-trip "O" format. RoundtripKind keeps its Utc, Local or
            // Unspecified kind, and any other format makes ParseExact throw FormatException.
            BuildDate = DateTime.ParseExact(buildDate, "O", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
            BuildNumber = buildNumber;
        }

        [Preserve]
        public AssemblyBuildInfoAttribute(string buildDate, int buildNumber, string buildId) : this(buildDate, buildNumber) {
            BuildId = buildId;
        }

        [Preserve]
        public DateTime BuildDate { get; }
        [Preserve]
        public int BuildNumber { get; }
        [Preserve]
        public string BuildId { get; }
    }
}
