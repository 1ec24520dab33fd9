using System;

namespace Opc.DaldaNix {

    /// Represents a selection mask carried with an OPC type property.
    public class OpcMemberSwitch {

        private readonly Int32 bit;
        private readonly OpcMemberSwitchConditions conditions;
        private readonly String name;
        private readonly OpcMemberSwitchOperator @operator;
        private readonly Int64 value;

        /// Initializes a new instance of the OpcMemberSwitch class.
        ///  The bit number that represents the switch.
        public OpcMemberSwitch(Int32 bit) : this($"Bit{bit}") {

            // The range is limited to 0..63 so that the shift in Matches stays inside an Int64.
            Guard.ThrowIfOutOfRange<Int32>(bit, nameof(bit), 0, 63);

            this.bit = bit;
            this.conditions = OpcMemberSwitchConditions.Bit;
        }

        /// Initializes a new instance of the OpcMemberSwitch class.
        ///  The name of the switch member or property.
        public OpcMemberSwitch(String name) {

            Guard.ThrowIfNullOrEmpty(name, nameof(name));

            this.name = name;
            this.@operator = OpcMemberSwitchOperator.NotEqual;
            this.value = 0;
            this.bit = -1;
            this.conditions = OpcMemberSwitchConditions.Field;
        }

        /// Initializes a new instance of the OpcMemberSwitch class.
        ///  The name of the switch member or property.
        ///  The value to compare with the switch.
        public OpcMemberSwitch(String name, Int64 value) : this(name) {

            // The range 0..4294967295 is the UInt32 range, so the value fits a field of up to 32
            // unsigned bits.
            Guard.ThrowIfOutOfRange<Int64>(value, nameof(value), 0L, 4294967295L);

            this.value = value;
            this.@operator = OpcMemberSwitchOperator.Equals;
            this.conditions = OpcMemberSwitchConditions.Field | OpcMemberSwitchConditions.Value;
        }

        /// Initializes a new instance of the OpcMemberSwitch class.
        ///  The name of the switch member or property.
        ///  The value to compare with the switch.
        ///  An operator for the comparison operation.
        public OpcMemberSwitch(String name, Int64 value, OpcMemberSwitchOperator @operator) : this(name, value) {

            this.@operator = @operator;
            this.conditions = OpcMemberSwitchConditions.Field | OpcMemberSwitchConditions.Value | OpcMemberSwitchConditions.Operator;
        }

        /// Gets the bit number that represents the switch.
        public Int32 Bit {

            get {
                return bit;
            }
        }

        /// Gets the conditions for enabling a field.
        public OpcMemberSwitchConditions Conditions {

            get {
                return conditions;
            }
        }

        /// Gets the name of the switch member or property.
        public String Name {

            get {
                return name;
            }
        }

        /// Gets the operator to use during the comparison operation.
        public OpcMemberSwitchOperator Operator {

            get {
                return @operator;
            }
        }

        /// Gets the value to compare with the switch.
        public Int64 Value {

            get {
                return value;
            }
        }

        /// Performs a comparison operation with the specified value.
        ///  The value to compare against.
        /// A Boolean value that indicates whether the conditions is matched.
        public Boolean Matches(Int64 value) {

            var operand1 = this.Bit;
            var @operator = this.Operator;

            // For a bit switch, everything except the chosen bit is masked off before the
            // comparison. For example, with bit 3 and an input of 12, 12 & 8 gives 8, which is not
            // equal to 0, so the switch matches.
            if (operand1 != -1) {
                value = value & (1L << operand1);
            }

            if (@operator == OpcMemberSwitchOperator.Equals) {
                return value == Value;
            }

            if (@operator == OpcMemberSwitchOperator.GreaterThan) {
                return value > Value;
            }

            if (@operator == OpcMemberSwitchOperator.GreaterThanOrEqual) {
                return value >= Value;
            }

            if (@operator == OpcMemberSwitchOperator.LessThan) {
                return value < Value;
            }

            if (@operator == OpcMemberSwitchOperator.LessThanOrEqual) {
                return value <= Value;
            }

            if (@operator == OpcMemberSwitchOperator.NotEqual) {
                return value != Value;
            }

            // An operator value outside the known set never matches.
            return false;
        }

        /// Returns the switch representation as a System.String.
        /// A System.String containing the switch representation.
        public override String ToString() {

            var @operator = Operator;
            // An operator that is not listed below prints as "==".
            var operatorString = "==";

            if (@operator == OpcMemberSwitchOperator.GreaterThan) {
                operatorString = ">";
            }
            else if (@operator == OpcMemberSwitchOperator.GreaterThanOrEqual) {
                operatorString = ">=";
            }
            else if (@operator == OpcMemberSwitchOperator.LessThan) {
                operatorString = "<";
            }
            else if (@operator == OpcMemberSwitchOperator.LessThanOrEqual) {
                operatorString = "<=";
            }
            else if (@operator == OpcMemberSwitchOperator.NotEqual) {
                operatorString = "!=";
            }

            return $"Switch with '{Name} {operatorString} {Value}'";
        }
    }
}
