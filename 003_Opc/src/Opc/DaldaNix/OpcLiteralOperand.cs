/*
 * Wraps a stack literal operand so filter code can read and write its value as plain .NET objects.
 * Each public construction creates a fresh stack operand through the private constructor and only
 * then assigns Value. Writes store event severities as UInt16 variants and pass everything else
 * through the stack value converter; reads unwrap the variant and convert back.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix {

        /// <summary>
        ///     Represents a literal operand in an OPC filter.
        /// </summary>
        public class OpcLiteralOperand : OpcFilterOperand, IOpcContainer<LiteralOperand> {

                [DebuggerBrowsable(DebuggerBrowsableState.Never), EditorBrowsable(EditorBrowsableState.Never)]
                private readonly LiteralOperand content;

                /// <summary>
                ///     Initializes a new instance of the <see cref="OpcLiteralOperand"/> class.
                /// </summary>
                public OpcLiteralOperand(Object value) : this() {
                        // This runs after the chained constructors have stored the new stack
                        // operand, so the setter writes into an existing content object.
                        Value = value;
                }

                internal OpcLiteralOperand(LiteralOperand content) : base(content) {

                        Guard.ThrowIfNullDeep(content, nameof(content), false);

                        this.content = content;
                }

                private OpcLiteralOperand()
                        : this(new LiteralOperand())
                { }

                LiteralOperand IOpcContainer<LiteralOperand>.Content {

                        get {
                                return content;
                        }
                }

                /// <summary>
                ///     Gets or sets the value of the literal operand.
                /// </summary>
                public Object Value {

                        get {
                                // Reads the raw object inside the stack variant and converts it; a
                                // severity enum written below is stored only as its UInt16 number,
                                // not as the enum type.
                                return ValueConverter.FromStackValue(content.Value.Value);
                        }

                        set {
                                // Both severity enums are handled before the general conversion
                                // and stored as UInt16 variants.
                                if (value is OpcEventSeverity) {
                                        var eventSeverity = (OpcEventSeverity)value;
                                        content.Value = new Variant((UInt16)eventSeverity);
                                        return;
                                }

                                if (value is EventSeverity) {
                                        var eventSeverity = (EventSeverity)value;
                                        content.Value = new Variant((UInt16)eventSeverity);
                                        return;
                                }

                                value = ValueConverter.ToStackValue(value);

                                // A converted value that is already a Variant is stored as-is
                                // rather than wrapped a second time; any other result goes into a
                                // new Variant.
                                if (value is Variant) {
                                        var variant = (Variant)value;
                                        content.Value = variant;
                                        return;
                                }

                                content.Value = new Variant(value);
                        }
                }
        }
}
