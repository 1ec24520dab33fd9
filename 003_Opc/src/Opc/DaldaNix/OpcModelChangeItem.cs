/*
 * Represents one entry of a model change event: the affected node, its optional type and the
 * change verb, all stored inside a ModelChangeStructureDataType. The public constructors create a
 * new structure and write into it through the property setters. The internal constructor wraps a
 * structure taken from event data, as OpcGeneralModelChange does.
 */
using System;
using System.ComponentModel;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcModelChangeItem : IOpcContainer<ModelChangeStructureDataType>
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly ModelChangeStructureDataType content;

        public OpcModelChangeItem(OpcNodeId affected, OpcModelChangeActions actions)
            : this(affected, null, actions)
        {
        }

        /// <summary>
        /// The this() call has already allocated an empty structure before validation runs. A null
        /// affected node or the None action throws before any property is set.
        /// </summary>
        public OpcModelChangeItem(OpcNodeId affected, OpcNodeId affectedType, OpcModelChangeActions actions)
            : this()
        {
            Guard.ThrowIfNull(affected, nameof(affected));

            if (actions == OpcModelChangeActions.None) {
                throw new ArgumentException("The change action 'None' does not indicate any change.");
            }

            Affected = affected;
            AffectedType = affectedType;
            Actions = actions;
        }

        /// <summary>
        /// Keeps the given structure by reference without checking its fields, so Actions may be
        /// None and Affected may be null when read from incoming data.
        /// </summary>
        internal OpcModelChangeItem(ModelChangeStructureDataType content)
        {
            Guard.ThrowIfNull(content, nameof(content));
            this.content = content;
        }

        /// <summary>
        /// Supplies a fresh empty structure so the public constructors have content to write into.
        /// </summary>
        private OpcModelChangeItem()
            : this(new ModelChangeStructureDataType())
        {
        }

        public OpcModelChangeActions Actions {
            // The verb byte is cast straight to the flags enum and back, so an action value above
            // 255 would lose its high bits when stored.
            get => (OpcModelChangeActions) content.Verb;
            internal set => content.Verb = (byte) value;
        }

        public OpcNodeId Affected {
            get => (OpcNodeId) content.Affected;
            // Stores the NodeId unwrapped from the OpcNodeId container; a null value stores null.
            private set => content.Affected = ((IOpcContainer<NodeId>) value)?.Content;
        }

        public OpcNodeId AffectedType {
            get => (OpcNodeId) content.AffectedType;
            private set => content.AffectedType = ((IOpcContainer<NodeId>) value)?.Content;
        }

        [System.Diagnostics.DebuggerHidden]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        ModelChangeStructureDataType IOpcContainer<ModelChangeStructureDataType>.Content => content;

        [System.Diagnostics.DebuggerHidden]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => content;
    }
}
