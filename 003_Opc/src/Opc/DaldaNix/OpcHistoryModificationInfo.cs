using Opc.Ua;
using System;

namespace Opc.DaldaNix {

    /// <summary>
    /// A history data modifications log entry.
    /// </summary>
    public class OpcHistoryModificationInfo : IOpcContainer<ModificationInfo> {

        private ModificationInfo _content;

        /// <summary>
        /// Creates a new instance of <see cref="OpcHistoryModificationInfo" />.
        /// </summary>
        public OpcHistoryModificationInfo(OpcHistoryModificationType type)
            : this(new ModificationInfo()) {
            // The type is cast directly to the stack's update type, so the two enums must keep the
            // same numeric values.
            _content.UpdateType = (HistoryUpdateType)type;
            // Defaults to the current UTC time; the three-argument constructor overwrites it with
            // the given timestamp.
            _content.ModificationTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Creates a new instance of <see cref="OpcHistoryModificationInfo" />.
        /// </summary>
        public OpcHistoryModificationInfo(OpcHistoryModificationType type, string userName)
            : this(type) {
            _content.UserName = userName;
        }

        /// <summary>
        /// Creates a new instance of <see cref="OpcHistoryModificationInfo" />.
        /// </summary>
        public OpcHistoryModificationInfo(OpcHistoryModificationType type, string userName, DateTime timestamp)
            : this(type, userName) {
            // The timestamp is stored as given, with no conversion to UTC, so its DateTime kind is
            // kept.
            _content.ModificationTime = timestamp;
        }

        /// <summary>
        /// Creates a new instance of <see cref="OpcHistoryModificationInfo" />.
        /// </summary>
        internal OpcHistoryModificationInfo(ModificationInfo content) {
            // Ensure the content payload is not null.
            Guard.ThrowIfNullDeep(content, "content", false);
            _content = content;
        }

        ModificationInfo IOpcContainer<ModificationInfo>.Content => _content;

        object IOpcContainer.Content => _content;

        /// <summary>
        /// Gets the timestamp of the modification.
        /// </summary>
        public DateTime Time => _content.ModificationTime;

        /// <summary>
        /// Gets the modification type.
        /// </summary>
        public OpcHistoryModificationType Type => (OpcHistoryModificationType)_content.UpdateType;

        /// <summary>
        /// Gets the name of the user who made the modification.
        /// </summary>
        public string UserName => _content.UserName;

        /// <summary>
        /// Returns the string representation of the log entry.
        /// </summary>
        /// <returns>
        /// A string representation.
        /// </returns>
        public override string ToString() {
            string userName = this.UserName;
            if (string.IsNullOrEmpty(userName)) {
                // A null or empty user name leaves out the "by" part, e.g. "[time] - [Insert]".
                return $"[{this.Time}] - [{this.Type}]";
            }
            else {
                return $"[{this.Time}] - [{this.Type}] by {userName}";
            }
        }

    }

}
