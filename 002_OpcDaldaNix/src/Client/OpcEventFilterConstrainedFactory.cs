using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides access to a factory class for selecting specific event variables disregarding the variables that do not satisfy 
    /// the specific filter condition.
    /// </summary>
    public class OpcEventFilterConstrainedFactory : OpcEventFilterFactory
    {
        /// <summary>
        /// Never null after construction; each Where call replaces it with a larger filter.
        /// </summary>
        private OpcContentFilter m_whereClause = null;


        internal OpcEventFilterConstrainedFactory(
            OpcClient client, 
            IEnumerable<OpcNodeId> otherEventTypes,
            OpcContentFilter constraint) : base(client, otherEventTypes)
        {
            // The initial constraint must be present, because later Where calls concatenate onto
            // its elements.
            ArgumentGuard.ThrowIfNull(constraint, StringResources.ArgumentName.constraint);

            m_whereClause = constraint;
        }


        /// <summary>
        /// <para>Specifies whether the variables that select specific event variables to return should be returned if a variable or instance either 
        /// is or is not a subtype of a specified type.</para>
        /// </summary>
        /// <param name="constraint">Specifies the filter constraint.</param>
        /// <returns>Reference to a <see cref="OpcEventFilterConstrainedFactory"/> object that provides means to specify the variables to return.</returns>
        public override OpcEventFilterConstrainedFactory Where(OpcContentFilter constraint)
        {
            ArgumentGuard.ThrowIfNull(constraint, StringResources.ArgumentName.constraint);

            // Builds a new filter from the existing elements followed by the new ones; elements
            // are joined in call order and are not deduplicated.
            m_whereClause = new OpcContentFilter(m_whereClause.Elements.Concat(constraint.Elements));

            // Returns the same instance, so chained Where calls keep adding to one filter.
            return this;
        }

        /// <inheritdoc/>
        protected override OpcContentFilter ConstructWhereClause()
        {
            return m_whereClause;
        }
    }
}
