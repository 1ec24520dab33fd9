using System;

namespace Opc.DaldaNix {

    /// Represents an explicit length carried with an OPC type property.
    public class OpcMemberLength {

        private readonly String name;
        private readonly Int64 value;

        /// Initializes a new instance of the OpcMemberLength class.
        ///  The name of the length member or property.
        public OpcMemberLength(String name) {

            Guard.ThrowIfNullOrEmpty(name, nameof(name));

            this.name = name;
            // -1 marks a length that is given by another member rather than a fixed value.
            this.value = -1;
        }

        /// Initializes a new instance of the OpcMemberLength class.
        ///  The explicit length value.
        public OpcMemberLength(Int64 value) {

            // Zero is a valid length. This constructor leaves Name null, and ToString relies on
            // that to show the number.
            Guard.ThrowIfOutOfRange<Int64>(value, nameof(value), 0L, Int64.MaxValue);

            this.value = value;
        }

        /// Gets the name of the member or property that carries the length.
        public String Name {

            get {
                return name;
            }
        }

        /// Gets the explicit length value.
        public Int64 Value {

            get {
                return value;
            }
        }

        /// Returns the length representation as a System.String.
        /// A System.String containing the length representation.
        public override String ToString() {

            var name = Name;

            // A null name means this is a fixed length. For example, a fixed length of 4 shows
            // "Length = 4", while a named member "Count" shows "Length = <Count>".
            if (name == null) {
                return $"Length = {Value}";
            }

            return $"Length = <{name}>";
        }
    }
}
