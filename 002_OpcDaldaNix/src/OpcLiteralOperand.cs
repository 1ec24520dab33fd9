/*
 * Holds a literal filter operand as an OPC UA LiteralOperand and converts values to and from its
 * Variant. Severity enums are stored as their ushort number, values that unwrap to a Variant are
 * stored directly, and anything else is wrapped in a new Variant. Reading unwraps the Variant's
 * value back to a plain object.
 */
using System.ComponentModel;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a literal value used in a filter of monitored items.
    /// </summary>
    public class OpcLiteralOperand :
        OpcFilterOperand,
        IOpcContainer<LiteralOperand>
    {
        /// <summary>
        /// Backing operand that Value reads and writes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly LiteralOperand content;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcLiteralOperand"/> class
        /// with the specified literal value.
        /// </summary>
        /// <param name="value">The literal value.</param>
        public OpcLiteralOperand(object value)
            : this()
        {
            // Goes through the Value setter so constructor input gets the same conversion as later
            // assignments.
            this.Value = value;
        }

        internal OpcLiteralOperand(LiteralOperand content)
            : base(content)
        {
            ArgumentValidator.NotNull(content, nameof(content), false);

            this.content = content;
        }

        /// <summary>
        /// Starts from an empty LiteralOperand.
        /// </summary>
        private OpcLiteralOperand()
            : this(new LiteralOperand())
        {
        }

        LiteralOperand IOpcContainer<LiteralOperand>.Content => this.content;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public object Value
        {
            // Returns the unwrapped content of the stored Variant's value.
            get => this.content.Value.Value.AsObject<object>();
            set
            {
                // Severities are stored as ushort numbers, e.g. EventSeverity.High becomes 800.
                if (value is OpcEventSeverity opcSeverity)
                {
                    this.content.Value = new Variant((ushort)opcSeverity);
                }
                else if (value is EventSeverity severity)
                {
                    this.content.Value = new Variant((ushort)severity);
                }
                else
                {
                    // A value that unwraps to a Variant is stored as is, which avoids nesting one
                    // Variant inside another.
                    object unwrappedValue = value.AsValue<object>();
                    if (unwrappedValue is Variant unwrappedVariant)
                    {
                        this.content.Value = unwrappedVariant;
                    }
                    else
                    {
                        this.content.Value = new Variant(unwrappedValue);
                    }
                }
            }
        }
    }
}
