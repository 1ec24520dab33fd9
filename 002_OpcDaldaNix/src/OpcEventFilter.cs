using Opc.Ua;

namespace Opc.DaldaNix
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents a filter that is used to specify which events are sent to an event subscriber.
    /// </summary>
    public class OpcEventFilter : OpcMonitoringFilter, IOpcContainer<EventFilter>
    {
        readonly EventFilter m_filter;
        /// <summary>
        /// Index of the first select clause whose path is exactly "EventType", or null when no
        /// clause selects it; used to find the event type in the returned field list.
        /// </summary>
        int? m_eventTypeIndex;
        OpcSimpleAttributeOperandCollection m_editableSelectClause;
        OpcSimpleAttributeOperandReadOnlyCollection m_selectClause;
        OpcContentFilter m_whereClause;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventFilter"/> class with the specified event attribute are to be returned to a subscriber.
        /// </summary>
        /// <param name="selectClauses">The select-clauses controlling what event attributes are returned to a subscriber.</param>
        public OpcEventFilter(
            params OpcSimpleAttributeOperand[] selectClauses)
            : this((IEnumerable<OpcSimpleAttributeOperand>)selectClauses)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventFilter"/> class with the specified event attribute are to be returned to a subscriber.
        /// </summary>
        /// <param name="selectClauses">The select-clauses controlling what event attributes are returned to a subscriber.</param>
        public OpcEventFilter(
            IEnumerable<OpcSimpleAttributeOperand> selectClauses)
            : this(new OpcContentFilter(), selectClauses)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventFilter"/> class with the specified event to select as well as the event attribute are to be returned to a subscriber.
        /// </summary>
        /// <param name="whereClause">The where-clause that describes if and how events are filtered.</param>
        /// <param name="selectClauses">The select-clauses controlling what event attributes are returned to a subscriber.</param>
        public OpcEventFilter(
            OpcContentFilter whereClause,
            params OpcSimpleAttributeOperand[] selectClauses)
            : this(whereClause, (IEnumerable<OpcSimpleAttributeOperand>)selectClauses)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventFilter"/> class with the specified event to select as well as the event attribute are to be returned to a subscriber.
        /// </summary>
        /// <param name="whereClause">The where-clause that describes if and how events are filtered.</param>
        /// <param name="selectClauses">The select-clauses controlling what event attributes are returned to a subscriber.</param>
        public OpcEventFilter(
            OpcContentFilter whereClause,
            IEnumerable<OpcSimpleAttributeOperand> selectClauses)
            : this(new EventFilter())
        {
            // The where-clause must not be null, while the select clauses may be empty.
            ArgumentGuard.Argument(whereClause, nameof(whereClause), false);
            ArgumentGuard.Argument(selectClauses, nameof(selectClauses), true);

            m_whereClause = whereClause;
            // The native filter holds the same content filter the wrapper exposes, so edits to
            // WhereClause reach the server request.
            m_filter.WhereClause = ((IOpcContainer<ContentFilter>)m_whereClause).Content;

            var selectClausesArray = selectClauses.ToArray();

            // Wrapper and native select clauses are added in the same order, so index i in
            // SelectClause matches index i in the received event fields.
            for (int i = 0; i < selectClausesArray.Length; i++)
            {
                var selectClause = selectClausesArray[i];
                var selectClausePath = selectClause.NodePath;

                // Only the first matching clause is recorded; for clauses "Message", "EventType",
                // "EventType" the index is 1.
                if (!m_eventTypeIndex.HasValue && selectClausePath.Length == 1 && selectClausePath[0] == "EventType")
                {
                    m_eventTypeIndex = i;
                }

                m_editableSelectClause.Add(selectClause);
                m_filter.SelectClauses.Add(((IOpcContainer<SimpleAttributeOperand>)selectClause).Content);
            }
        }

        /// <summary>
        /// Rebuilds the wrapper state from an existing native filter, applying the same
        /// first-"EventType" rule to its browse paths.
        /// </summary>
        internal OpcEventFilter(EventFilter filter)
            : base(filter)
        {
            m_filter = filter;
            m_editableSelectClause = new OpcSimpleAttributeOperandCollection();
            m_selectClause = new OpcSimpleAttributeOperandReadOnlyCollection(m_editableSelectClause);

            var selectClauses = filter.SelectClauses;

            for (int i = 0; i < selectClauses.Count; i++)
            {
                var selectClause = selectClauses[i];
                var selectClausePath = selectClause.BrowsePath;

                if (!m_eventTypeIndex.HasValue && selectClausePath.Count == 1 && selectClausePath[0] == (QualifiedName)"EventType")
                {
                    m_eventTypeIndex = i;
                }

                m_editableSelectClause.Add(new OpcSimpleAttributeOperand(selectClause));
            }

            m_whereClause = new OpcContentFilter(filter.WhereClause);
        }

        EventFilter IOpcContainer<EventFilter>.Content
            => m_filter;

        /// <summary>
        /// Gets the select-clauses that specify what attributes are returned for every matched event.
        /// </summary>
        public OpcSimpleAttributeOperandReadOnlyCollection SelectClause
            => m_selectClause;

        /// <summary>
        /// Gets the where-clause to be used for evaluating every event.
        /// </summary>
        public OpcContentFilter WhereClause
            => m_whereClause;

        /// <summary>
        /// Tries the recorded EventType position first, then falls back to field 0; returns null
        /// when the list is empty or neither field holds a NodeId.
        /// </summary>
        internal OpcNodeId ExtractEventTypeId(VariantCollection selectClauseResults)
        {
            OpcNodeId eventTypeId = null;

            // The count check guards against servers returning fewer fields than clauses were
            // requested.
            if (m_eventTypeIndex.HasValue && selectClauseResults.Count > m_eventTypeIndex.Value)
            {
                eventTypeId = (OpcNodeId)(selectClauseResults[m_eventTypeIndex.Value].Value as NodeId);
            }

            if (eventTypeId == null && selectClauseResults.Count > 0)
            {
                eventTypeId = (OpcNodeId)(selectClauseResults[0].Value as NodeId);
            }

            return eventTypeId;
        }
    }
}
