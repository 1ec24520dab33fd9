namespace Opc.DaldaNix
{
    using System;

    /// <summary>
    ///   Represents a switch expression that decides whether a value passes a condition.
    /// </summary>
    public partial class OpcMemberSwitch
    {
        private readonly Int32 bit;
        private readonly OpcMemberSwitchConditions conditions;
        private readonly String name;
        private readonly OpcMemberSwitchOperator @operator;
        private readonly Int64 value;

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMemberSwitch"/> class with the specified bit.
        /// </summary>
        /// <param name="bit">The bit specified by its zero-based index.</param>
        public OpcMemberSwitch(int bit)
            : this($"BIT_{bit}")
        {
            // Checked after the name is built from the index; 0 to 63 covers every bit of an
            // Int64, so the shift in Matches never wraps.
            ArgumentValidator.InRange(bit, nameof(bit), 0, 63);

            // Overwrites the -1 that the name constructor sets. A bit other than -1 is what makes
            // Matches mask the value.
            this.bit = bit;
            // Operator NotEqual and Value 0 come from the name constructor, so a bit switch passes
            // exactly when that bit is set. ToString then reads e.g. "BIT_3 is not 0".
            this.conditions = OpcMemberSwitchConditions.Bit;
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMemberSwitch"/> class with the specified field name.
        /// </summary>
        /// <param name="name">The name of the switch expression.</param>
        public OpcMemberSwitch(string name)
        {
            ArgumentValidator.NotNullOrWhiteSpace(name, nameof(name));

            this.name = name;
            // With only a name, the defaults NotEqual and 0 make any nonzero value pass.
            this.@operator = OpcMemberSwitchOperator.NotEqual;
            this.value = 0;
            // -1 marks "no bit", so Matches compares the whole value.
            this.bit = -1;
            this.conditions = OpcMemberSwitchConditions.Field;
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMemberSwitch"/> class with the specified
        ///   field <paramref name="name"/> and its expected <paramref name="value"/>.
        /// </summary>
        /// <param name="name">The name of the switch expression.</param>
        /// <param name="value">The resulting value when evaluating the switch.</param>
        public OpcMemberSwitch(string name, long value)
            : this(name)
        {
            // Limited to 0 through 4294967295, the unsigned 32-bit range. Negative expected values
            // are refused.
            ArgumentValidator.InRange(value, nameof(value), 0L, 4294967295L);

            this.value = value;
            // Supplying a value switches the default test from "not zero" to "equals this value".
            this.@operator = OpcMemberSwitchOperator.Equals;
            this.conditions = OpcMemberSwitchConditions.Field
                            | OpcMemberSwitchConditions.Value;
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMemberSwitch"/> class with the specified
        ///   field <paramref name="name"/> and its expected <paramref name="value"/>, compared
        ///   using the <paramref name="operator"/> of the switch.
        /// </summary>
        /// <param name="name">The name of the switch expression.</param>
        /// <param name="value">The resulting value when evaluating the switch.</param>
        /// <param name="operator">The operator type of the switch.</param>
        public OpcMemberSwitch(string name, long value, OpcMemberSwitchOperator @operator)
            : this(name, value)
        {
            // Runs after the two-argument constructor has set and checked the value, and replaces
            // its Equals operator.
            this.@operator = @operator;
            this.conditions = OpcMemberSwitchConditions.Field
                            | OpcMemberSwitchConditions.Value
                            | OpcMemberSwitchConditions.Operator;
        }

        /// <summary>
        ///   Gets the bit the value expression is checked against.
        /// </summary>
        public Int32 Bit => this.bit;

        /// <summary>
        ///   Gets the conditions set by this instance of the <see cref="OpcMemberSwitch"/> class.
        /// </summary>
        public OpcMemberSwitchConditions Conditions => this.conditions;

        /// <summary>
        ///   Gets the name of the switch expression.
        /// </summary>
        public String Name => this.name;

        /// <summary>
        ///   Gets the operator type of the switch.
        /// </summary>
        public OpcMemberSwitchOperator Operator => this.@operator;

        /// <summary>
        ///   Gets the resulting value when evaluating the switch.
        /// </summary>
        public Int64 Value => this.value;

        /// <summary>
        ///   Decides whether the specified value passes the switch expression.
        /// </summary>
        /// <param name="value">The value to examine.</param>
        /// <returns>
        ///   <c>true</c> when the specified <paramref name="value"/> passes this check;
        ///   otherwise, <c>false</c>.
        /// </returns>
        public Boolean Matches(Int64 value)
        {
            OpcMemberSwitchOperator op = this.Operator;
            Int32 bit = this.Bit;

            // Masking leaves only the chosen bit. For example, bit 3 and value 10 (binary 1010)
            // gives 8, and 8 != 0 passes. For bit 63 the mask is Int64.MinValue, so a set bit
            // gives a negative number, which still differs from 0.
            if (bit != -1)
            {
                value &= 1L << bit;
            }

            switch (op)
            {
                case OpcMemberSwitchOperator.Equals:
                    return value == this.Value;

                case OpcMemberSwitchOperator.GreaterThan:
                    return value > this.Value;

                case OpcMemberSwitchOperator.GreaterThanOrEqual:
                    return value >= this.Value;

                case OpcMemberSwitchOperator.LessThan:
                    return value < this.Value;

                case OpcMemberSwitchOperator.LessThanOrEqual:
                    return value <= this.Value;

                case OpcMemberSwitchOperator.NotEqual:
                    return value != this.Value;

                // An operator outside the known members never matches.
                default:
                    return false;
            }
        }

        /// <summary>
        ///   Creates and returns a <see cref="String"/> value
        ///   that represents the contents of this instance.
        /// </summary>
        /// <returns>
        ///   A <see cref="String"/> value that represents the contents of
        ///   this instance.
        /// </returns>
        public override String ToString()
        {
            OpcMemberSwitchOperator @operator = this.Operator;
            // Falls back to "is" for an unknown operator, so the text is always complete.
            String operatorString = "is";
            
            switch (@operator)
            {
                case OpcMemberSwitchOperator.Equals:
                    operatorString = "is";
                    break;

                case OpcMemberSwitchOperator.GreaterThan:
                    operatorString = "is greater than";
                    break;

                case OpcMemberSwitchOperator.GreaterThanOrEqual:
                    operatorString = "is at least";
                    break;

                case OpcMemberSwitchOperator.LessThan:
                    operatorString = "is less than";
                    break;

                case OpcMemberSwitchOperator.LessThanOrEqual:
                    operatorString = "is at most";
                    break;

                case OpcMemberSwitchOperator.NotEqual:
                    operatorString = "is not";
                    break;
            }

            // A bit switch prints the value it compares against (0), not the bit index. The index
            // appears only through the name.
            return $"{this.Name} {operatorString} {this.Value}";
        }
    }
}
