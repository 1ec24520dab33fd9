/*
 * Wraps one HistoryEventFieldList, the field values of a single event, and exposes them through
 * IOpcEventFieldSet. The raw list stays reachable through both container interfaces, which are
 * hidden from the editor and the debugger.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The debugger summary shows only how many event fields the item holds.
    /// </summary>
    [DebuggerDisplay("Fields = {Fields.Count}")]
    internal class OpcHistoryEventDataSetItem : IOpcContainer<HistoryEventFieldList>, IOpcEventFieldSet
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly HistoryEventFieldList content;

        /// <summary>
        /// Rejects a null list, so Fields and both Content properties never dereference a null
        /// content reference.
        /// </summary>
        internal OpcHistoryEventDataSetItem(HistoryEventFieldList content)
        {
            Opc.ThrowIfNull(content, nameof(content));
            this.content = content;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerHidden]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        HistoryEventFieldList IOpcContainer<HistoryEventFieldList>.Content => content;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerHidden]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => content;

        /// <summary>
        ///   Gets the event fields associated with the event.
        /// </summary>
        /// <value>
        ///   The event fields <see cref="VariantCollection" />;
        ///   comparable with the <c>SelectClauses</c> from a event filter.
        /// </value>
        [CLSCompliant(false)]
        public VariantCollection Fields => content.EventFields;
    }
}
