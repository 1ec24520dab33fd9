using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an attribute that is used to specify additional information 
    /// about a method argument.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue, 
        AllowMultiple = false, Inherited = false)]
    public class OpcArgumentAttribute : Attribute
    {
        private readonly string _name;

        /// <summary>
        /// Stays null unless set, which leaves the argument without a declared default value.
        /// </summary>
        private object   _defaultValue;
        /// <summary>
        /// Stays null unless set; the value is stored exactly as assigned.
        /// </summary>
        private string _description;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcArgumentAttribute"/> 
        /// class to the specified name.
        /// </summary>
        /// <param name="name">
        /// The meaningful name of the argument.
        /// The name can be a fully qualified type name.
        /// </param>
        public OpcArgumentAttribute(string name)
        {
            // The name is stored as given; a null or empty name is not rejected here.
            _name = name;
        }

        /// <summary>
        /// Gets or sets the default value for an optional argument.
        /// </summary>
        /// <value>
        /// The default value for an optional argument. The default is <see langword="null"/>.
        /// </value>
        public object DefaultValue
        {
            get => _defaultValue;
            set => _defaultValue = value;
        }

        /// <summary>
        /// Gets or sets the localized text that describes the semantics of 
        /// the method argument.
        /// </summary>
        /// <value>
        /// The localized text that describes the semantics of the method argument. 
        /// The default is <see langword="null"/>.
        /// </value>
        public string Description
        {
            get => _description;
            set => _description = value;
        }

        /// <summary>
        /// Gets the meaningful name of the method argument.
        /// </summary>
        /// <value>
        /// A string that represents the meaningful name of the method argument.
        /// </value>
        /// <remarks>
        /// The name can be a fully qualified type name.
        /// </remarks>
        public string Name => _name;
    }
}
