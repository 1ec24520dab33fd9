using System.Collections.Generic;
using System.Linq;

using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>Represents an event filter which can be transmitted to the OPC UA server to filter the events it receives.</summary>
    public class OpcEventFilter : OpcMonitoringFilter, IOpcContainer<Opc.Ua.EventFilter>
    {
        private readonly Opc.Ua.EventFilter content;

        /// <summary>
        /// Position of the EventType field among the select clauses, or null when it is not
        /// selected as a single-element path.
        /// </summary>
        private int? eventTypeIndex = null;
        private OpcSimpleAttributeOperandCollection selectClauses;
        private OpcSimpleAttributeOperandReadOnlyCollection selectClauses2;
        private OpcContentFilter whereClause;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventFilter"/> class with 
        /// the specified monitoring results (which values describe a monitored item for instance).
        /// </summary>
        /// <param name="selectClauses">An array of operands that describe the event fields in the filter results.</param>
        /// <exception cref="ArgumentNullException"><paramref name="selectClauses"/> is a null reference.</exception>
        public OpcEventFilter(params OpcSimpleAttributeOperand[] selectClauses) : this((IEnumerable<OpcSimpleAttributeOperand>)selectClauses)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventFilter"/> class with 
        /// the specified monitoring results (which values describe a monitored item for instance).
        /// </summary>
        /// <param name="selectClauses">A collection of operands that describe the event fields in the filter results.</param>
        /// <exception cref="ArgumentNullException"><paramref name="selectClauses"/> is a null reference.</exception>
        public OpcEventFilter(IEnumerable<OpcSimpleAttributeOperand> selectClauses) : this(new OpcContentFilter(), selectClauses)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventFilter"/> class with 
        /// the specified monitoring results (which values describe a monitored item for instance).
        /// </summary>
        /// <param name="whereClause">The criteria used to select the event notifications that meet the requirements ("where" definition).</param>
        /// <param name="selectClauses">An array of operands that describe the event fields in the filter results.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="whereClause"/> is a null reference.
        /// <para>-or-</para>
        /// <para><paramref name="selectClauses"/> is a null reference.</para>
        /// </exception>
        public OpcEventFilter(OpcContentFilter whereClause, params OpcSimpleAttributeOperand[] selectClauses) : this(whereClause, (IEnumerable<OpcSimpleAttributeOperand>)selectClauses)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventFilter"/> class with 
        /// the specified monitoring results (which values describe a monitored item for instance).
        /// </summary>
        /// <param name="whereClause">The criteria used to select the event notifications that meet the requirements ("where" definition).</param>
        /// <param name="selectClauses">A collection of operands that describe the event fields in the filter results.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="whereClause"/> is a null reference.
        /// <para>-or-</para>
        /// <para><paramref name="selectClauses"/> is a null reference.</para>
        /// </exception>
        public OpcEventFilter(OpcContentFilter whereClause, IEnumerable<OpcSimpleAttributeOperand> selectClauses) : this(new Opc.Ua.EventFilter())
        {
            Guard.ThrowIfNullDeep(whereClause, nameof(whereClause), false);

            // The true flag applies the null check to the elements as well, unlike the other
            // guards.
            Guard.ThrowIfNullDeep(selectClauses, nameof(selectClauses), true);

            this.whereClause = whereClause;
            // The wrapped stack filter shares the where clause content, so later edits through
            // WhereClause reach the wire filter.
            content.WhereClause = ContainerExtensions.GetContent<Opc.Ua.ContentFilter>(this.whereClause);

            var attribute2Operands = selectClauses.ToArray();
            for (int i = 0; i < attribute2Operands.Length; i++)
            {
                var operand = attribute2Operands[i];
                var namePath = operand.NodePath;
                // Only the first single-element EventType path is recorded; deeper or later
                // matches are ignored.
                if (eventTypeIndex == null && namePath.Length == 1 && namePath[0] == (OpcName)"EventType")
                {
                    eventTypeIndex = i;
                }

                // The wrapper list and the stack's list are filled in step so indices line up for
                // GetEventTypeId and node view lookups.
                this.selectClauses.Add(operand);
                content.SelectClauses.Add(ContainerExtensions.GetContent<SimpleAttributeOperand>(operand));
            }
        }

        internal OpcEventFilter(Opc.Ua.EventFilter content) : base(content)
        {
            this.content = content;

            selectClauses = new OpcSimpleAttributeOperandCollection();
            selectClauses2 = new OpcSimpleAttributeOperandReadOnlyCollection(selectClauses);

            var collection = content.SelectClauses;
            for (int i = 0; i < collection.Count; i++)
            {
                var operand = collection[i];
                var namePath = operand.BrowsePath;
                if (eventTypeIndex == null && namePath.Count == 1 && namePath[0] == (QualifiedName)"EventType")
                {
                    eventTypeIndex = i;
                }

                this.selectClauses.Add(new OpcSimpleAttributeOperand(operand));
            }

            whereClause = new OpcContentFilter(content.WhereClause);
        }

        Opc.Ua.EventFilter IOpcContainer<Opc.Ua.EventFilter>.Content => content;

        /// <summary>Gets the selection of event fields for an event.</summary>
        /// <value>The selection of event fields for an event.</value>
        public OpcSimpleAttributeOperandReadOnlyCollection SelectClause => selectClauses2;

        /// <summary>Gets the criteria used to select the event notifications that meet the requirements ("where" definition).</summary>
        /// <value>The criteria used to select the event notifications that meet the requirements ("where" definition).</value>
        public OpcContentFilter WhereClause => whereClause;

        internal OpcNodeId GetEventTypeId(VariantCollection fields)
        {
            OpcNodeId typeId = null;
            if (eventTypeIndex != null && (fields.Count > eventTypeIndex))
            {
                // A field that is not a node identifier yields null and the first field is tried
                // next.
                typeId = (OpcNodeId)(fields[eventTypeIndex.Value].Value as Opc.Ua.NodeId);
            }
            // Falls back to the first field on the assumption that it holds the type; empty fields
            // give null.
            if (typeId == null && (fields.Count > 0))
            {
                typeId = (OpcNodeId)(fields[0].Value as Opc.Ua.NodeId);
            }
            return typeId;
        }
    }
}
