/*
 * Wraps one foundation-library history event field list so it can be used as an IOpcEventFieldSet.
 * Both IOpcContainer views hand back the same wrapped list, and Fields reads its event field
 * values straight from that list.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay(
        "Fields = {Fields.Count}")]
    internal class OpcHistoryEventDataSetItem : IOpcContainer<Opc.Ua.HistoryEventFieldList>, IOpcEventFieldSet
    {
        #region Non-Public Fields

        [EditorBrowsable(EditorBrowsableState.Never), DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Opc.Ua.HistoryEventFieldList content;

        #endregion

        #region Constructors

        internal OpcHistoryEventDataSetItem(Opc.Ua.HistoryEventFieldList content)
        {
            // Null content is refused here, so Fields and both Content views can read the wrapped
            // list without further checks.
            content.AssertNotNull(nameof(content));
            this.content = content;
        }

        #endregion

        #region Properties

        [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never), DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Opc.Ua.HistoryEventFieldList IOpcContainer<Opc.Ua.HistoryEventFieldList>.Content
            => this.content;

        [DebuggerHidden, EditorBrowsable(EditorBrowsableState.Never), DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content
            => this.content;

        /// <summary>
        /// Each read goes to the wrapped list's current EventFields, so it reflects that list as it
        /// is at the time of the call.
        /// </summary>
        [CLSCompliant(false)]
        public Opc.Ua.VariantCollection Fields
            => this.content.EventFields;

        #endregion
    }
}
