using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides methods for specializing an event subscription for a set of event types.
    /// </summary>
    public class OpcEventFilterConstrainedFactory : OpcEventFilterFactory
    {
        /// <summary>
        /// Not readonly because each chained Where call replaces it with a new filter holding the
        /// combined elements.
        /// </summary>
        private OpcContentFilter whereClause;

        internal OpcEventFilterConstrainedFactory(OpcClient client, IEnumerable<OpcNodeId> eventTypeIds, OpcContentFilter constraint)
            : base(client, eventTypeIds)
        {
            // The first constraint is required; an empty starting filter is only produced by the
            // base factory, never by this one.
            ArgumentGuard.ThrowIfNullDeep(constraint, nameof(constraint), false);

            this.whereClause = constraint;
        }

        /// <summary>
        /// Applies one or more where clauses describing the conditions an event must meet.
        /// </summary>
        /// <param name="constraint">
        /// The where clause defining the event type and the conditions an event must meet for
        /// an event notification to be issued.
        /// </param>
        /// <returns>
        /// An <see cref="OpcEventFilterConstrainedFactory"/> object instance that can be
        /// used to further configure an event type subscription by specifying a where clause,
        /// or to <c>Select</c> which attributes to include in each notification.
        /// </returns>
        public override OpcEventFilterConstrainedFactory Where(OpcContentFilter constraint)
        {
            // Checked before concatenating, so a null filter never enters the combined element
            // list.
            ArgumentGuard.ThrowIfNullDeep(constraint, nameof(constraint), false);

            // Elements are appended in call order, so the first Where clause's elements stay at
            // the front; the existing elements always come before the new ones.
            var elements = this.whereClause.Elements.Concat(constraint.Elements);

            // Concat is lazy, so the new filter is built from the sequence right away rather than
            // keeping a deferred query over the old filter.
            this.whereClause = new OpcContentFilter(elements);

            // Return self to allow more Where clauses to be chained.
            return this;
        }

        /// <summary>
        /// Performs the final construction of the where clause of the.
        /// </summary>
        /// <returns>
        /// A content filter constructed with the provided criteria.
        /// </returns>
        protected override OpcContentFilter ConstructWhereClause()
        {
            // Returns the accumulated filter as it stands, with no copy, so the built event filter
            // shares this instance.
            return this.whereClause;
        }
    }
}
