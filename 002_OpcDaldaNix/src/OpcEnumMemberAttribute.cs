using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// A custom attribute that is used to supply enumeration field metadata.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class OpcEnumMemberAttribute : Attribute
    {
        /// <summary>
        /// Not readonly because Description is a named attribute argument set after construction.
        /// </summary>
        private string _description;
        private readonly string _name;

        /// <summary>
        /// Initializes an instance of the <see cref="OpcEnumMemberAttribute"/> class.
        /// </summary>
        /// <param name="name">A <see cref="string"/> that specifies the name of the enumeration field.</param>
        public OpcEnumMemberAttribute(string name)
        {
            // The name is not validated, so an empty or null name is kept as given.
            _name = name;
        }

        /// <summary>
        /// Gets or sets the description of the enumeration field.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> that specifies the description of the enumeration field.
        /// </value>
        public string Description
        {
            // Returns null unless Description was set in the attribute usage.
            get => _description;
            set => _description = value;
        }

        /// <summary>
        /// Gets the name of the enumeration field.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> that specifies the name of the enumeration field.
        /// </value>
        public string Name
            => _name;
    }
}
