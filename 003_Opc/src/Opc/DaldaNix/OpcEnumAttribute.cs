using System;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Defines the wrapping kind of an auto-generated enumeration type.
    /// </summary>
    /// <seealso cref="System.Attribute" />
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = false, Inherited = false)]
    public class OpcEnumAttribute : Attribute
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcEnumAttribute" /> class.
        /// </summary>
        /// <param name="type">
        ///   The type.
        /// </param>
        public OpcEnumAttribute(OpcEnumType type)
        {
            Type = type;
            // The defaults depend on the kind. Flags and Numeric turn on auto-describe, and Flags
            // and Strings turn on grouping, so Flags gets both. Both remain settable as named
            // arguments and override these defaults.
            AutoDescribe = type == OpcEnumType.Flags || type == OpcEnumType.Numeric;
            GroupMembers = type == OpcEnumType.Flags || type == OpcEnumType.Strings;
        }

        /// <summary>
        ///   Gets or sets a value indicating whether the discovered
        ///   enumeration fields should automatically be described.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the discovered enumeration fields should
        ///   automatically be described; otherwise, <c>false</c>;
        /// </value>
        /// <remarks>
        ///   If set to <c>true</c> the origin of every field that hasn't
        ///   been described yet will be used to infer its accompanied
        ///   value and/or text. If set to <c>false</c> the value and
        ///   description text will not be changed and might be invalid.
        /// </remarks>
        public bool AutoDescribe { get; set; }

        /// <summary>
        ///   Gets or sets a value indicating whether the discovered
        ///   enumeration fields should grouped by their origins.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the discovered enumeration fields should
        ///   grouped by their origins; otherwise, <c>false</c>;
        /// </value>
        /// <remarks>
        ///   If set to <c>true</c> after a enumeration field such as
        ///   <c>P2</c> the enumeration field <c>P</c> will be followed
        ///   including all enumeration fields with a underscore, like
        ///   <c>P_1</c>, <c>P_2</c>, etc.
        /// </remarks>
        public bool GroupMembers { get; set; }

        /// <summary>
        ///   Gets or sets the kind of <see cref="Type" />
        ///   member origins that shall be resolved.
        /// </summary>
        /// <value>
        ///   One or a combination of
        ///   <see cref="OpcEnumMemberOrigins" />
        ///   enumeration values.
        /// </value>
        public OpcEnumMemberOrigins Members { get; set; }

        /// <summary>
        ///   Gets the kind of the enumeration.
        /// </summary>
        /// <value>
        ///   The kind of the enumeration type
        ///   <see cref="OpcEnumType" />.
        /// </value>
        public OpcEnumType Type { get; }
    }
}
