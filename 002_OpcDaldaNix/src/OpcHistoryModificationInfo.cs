using Opc.Ua;
using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents modification information about the 
    /// historical entry data.
    /// </summary>
    public class OpcHistoryModificationInfo : IOpcContainer<ModificationInfo>, IOpcContainer
    {
        #region Fields
        /// <summary>
        /// This wraps a ModificationInfo that is never reassigned. The public properties read
        /// straight from it, so changes made to the shared instance show through.
        /// </summary>
        private readonly ModificationInfo content;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the object with the specified type of information.
        /// </summary>
        /// <param name="type">
        /// An enumerated value that specifies the kind of history update operation that 
        /// was performed. The default value is an <b>Insert</b> operation.
        /// </param>
        public OpcHistoryModificationInfo(OpcHistoryModificationType type)
            : this(new ModificationInfo())
        {
            // The enum is cast across to HistoryUpdateType, so both enums must keep matching
            // numeric values.
            content.UpdateType = (HistoryUpdateType)type;
            // The modification time defaults to the current UTC time. The overload that takes a
            // timestamp overwrites it afterwards.
            content.ModificationTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Initializes a new instance of the object with the specified type and user name of the 
        /// information.
        /// </summary>
        /// <param name="type">
        /// An enumerated value that specifies the kind of history update operation that 
        /// was performed. The default value is an <b>Insert</b> operation.
        /// </param>
        /// <param name="userName">
        /// The name of the user who initiated the modification. If <see langword="null"/>
        /// or an empty string, the user name is unknown.
        /// </param>
        public OpcHistoryModificationInfo(OpcHistoryModificationType type, string userName)
            : this(type)
        {
            // A null or empty user name is stored as given. ToString then picks the format without
            // a user.
            content.UserName = userName;
        }

        /// <summary>
        /// Initializes a new instance of the object with the specified type, user name and
        /// timestamp.
        /// </summary>
        /// <param name="type">
        /// An enumerated value that specifies the kind of history update operation that 
        /// was performed. The default value is an <b>Insert</b> operation.
        /// </param>
        /// <param name="userName">
        /// The name of the user who initiated the modification. If <see langword="null"/>
        /// or an empty string, the user name is unknown.
        /// </param>
        /// <param name="timestamp">
        /// A date and time value that identifies when the operation was performed.
        /// </param>
        public OpcHistoryModificationInfo(OpcHistoryModificationType type, string userName, DateTime timestamp)
            : this(type, userName)
        {
            // The timestamp supplied by the caller replaces the UTC time set by the chained
            // constructor. Its DateTimeKind is kept as given.
            content.ModificationTime = timestamp;
        }

        /// <summary>
        /// This wraps an existing ModificationInfo without copying it. A null value is rejected.
        /// </summary>
        internal OpcHistoryModificationInfo(ModificationInfo data)
        {
            ArgumentValidator.NotNull(data, StringTable.Lookup(414809105), false);

            this.content = data;
        }

        #endregion

        #region Public Properties

        /// <inheritdoc />
        ModificationInfo IOpcContainer<ModificationInfo>.Content { get { return content; } }

        /// <inheritdoc />
        object IOpcContainer.Content { get { return content; } }

        /// <summary>
        /// Gets a date and time value that identifies when the operation was performed.
        /// </summary>
        /// <returns>
        /// A date and time value that identifies when the operation was performed.
        /// </returns>
        public DateTime Time { get { return content.ModificationTime; } }

        /// <summary>
        /// Gets an enumerated value that specifies the kind of history update operation that 
        /// was performed.
        /// </summary>
        /// <returns>
        /// An enumerated value that specifies the kind of history update operation that 
        /// was performed.
        /// </returns>
        public OpcHistoryModificationType Type { get { return (OpcHistoryModificationType)content.UpdateType; } }

        /// <summary>
        ///  Gets the name of the user who initiated the modification.
        /// </summary>
        /// <returns>
        /// The name of the user who initiated the modification. If <see langword="null"/>
        /// or an empty string, the user name is unknown.
        /// </returns>
        public string UserName { get { return content.UserName; } }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets a string that represents the information in this instance.
        /// </summary>
        /// <returns>
        /// A string that represents the information in this instance.
        /// </returns>
        public override string ToString()
        {
            var userName = UserName;
            // An empty user name counts as unknown, so a format with only time and type is used.
            if (string.IsNullOrEmpty(userName))
            {
                return string.Format(StringTable.Lookup(414781400), Time, Type);
            }
            else
            {
                return string.Format(StringTable.Lookup(414781388), Time, Type, userName);
            }
        }

        #endregion
    }
}
