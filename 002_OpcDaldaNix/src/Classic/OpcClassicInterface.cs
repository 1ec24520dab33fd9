using System;
using System.Diagnostics;

namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// Represents an OPC Classic interface specification (its component category) a server implements.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    public sealed class OpcClassicInterface
    {
        #region Constructors

        internal OpcClassicInterface(Guid identifier, string name, string shortName, OpcClassicInterfaceCategory category, Version version)
        {
            this.Identifier = identifier;
            this.Name = name;
            this.ShortName = shortName;
            this.Category = category;
            this.Version = version;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the category identifier of the interface specification.
        /// </summary>
        public Guid Identifier { get; }

        /// <summary>
        /// Gets the name of the interface specification.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the short name of the interface specification.
        /// </summary>
        public string ShortName { get; }

        /// <summary>
        /// Gets the category the interface specification belongs to.
        /// </summary>
        public OpcClassicInterfaceCategory Category { get; }

        /// <summary>
        /// Gets the version of the interface specification.
        /// </summary>
        public Version Version { get; }

        #endregion

        #region Methods

        public override string ToString()
        {
            return this.Name;
        }

        #endregion
    }
}
