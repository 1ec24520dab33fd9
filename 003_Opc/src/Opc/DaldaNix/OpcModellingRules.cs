using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Contains definitions of well-known modeling rules as specified by the OPC foundation.
    /// </summary>
    public static class OpcModellingRules
    {
        /// <summary>
        ///   The well-known object ID of the
        ///   <see cref="OpcModellingRule.Mandatory" />
        ///   modeling rule.
        /// </summary>
        public static readonly OpcNodeId MandatoryId = (OpcNodeId) ObjectIds.ModellingRule_Mandatory;

        /// <summary>
        ///   The well-known object ID of the
        ///   <see cref="OpcModellingRule.Optional" />
        ///   modeling rule.
        /// </summary>
        public static readonly OpcNodeId OptionalId = (OpcNodeId) ObjectIds.ModellingRule_Optional;

        /// <summary>
        ///   The well-known object ID of the
        ///   <see cref="OpcModellingRule.ExposesItsArray" />
        ///   modeling rule.
        /// </summary>
        public static readonly OpcNodeId ExposesItsArrayId = (OpcNodeId) ObjectIds.ModellingRule_ExposesItsArray;

        /// <summary>
        ///   The well-known object ID of the
        ///   <see cref="OpcModellingRule.OptionalPlaceholder" />
        ///   modeling rule.
        /// </summary>
        public static readonly OpcNodeId OptionalPlaceholderId = (OpcNodeId) ObjectIds.ModellingRule_OptionalPlaceholder;

        /// <summary>
        ///   The well-known object ID of the
        ///   <see cref="OpcModellingRule.MandatoryPlaceholder" />
        ///   modeling rule.
        /// </summary>
        public static readonly OpcNodeId MandatoryPlaceholderId = (OpcNodeId) ObjectIds.ModellingRule_MandatoryPlaceholder;

        /// <summary>
        ///   Gets the modeling rule that corresponds to the specified
        ///   node ID.
        /// </summary>
        /// <param name="nodeId">
        ///   The ID of a node that represents a modeling rule.
        /// </param>
        /// <returns>
        ///   The associated modeling rule <see cref="OpcModellingRule" />;
        ///   or <c>null</c>, if the node ID does not correspond to a
        ///   modeling rule.
        /// </returns>
        public static OpcModellingRule? GetModellingRule(OpcNodeId nodeId)
        {
            // Null and empty ids are rejected before any equality comparison.
            if (OpcNodeId.IsNullOrEmpty(nodeId)) {
                return null;
            }

            if (nodeId == MandatoryId) {
                return OpcModellingRule.Mandatory;
            }

            if (nodeId == OptionalId) {
                return OpcModellingRule.Optional;
            }

            if (nodeId == ExposesItsArrayId) {
                return OpcModellingRule.ExposesItsArray;
            }

            if (nodeId == OptionalPlaceholderId) {
                return OpcModellingRule.OptionalPlaceholder;
            }

            if (nodeId == MandatoryPlaceholderId) {
                return OpcModellingRule.MandatoryPlaceholder;
            }

            // Any id that is not one of the five well-known rules maps to null.
            return null;
        }

        /// <summary>
        ///   Gets the node ID that is associated with the specified
        ///   modeling rule.
        /// </summary>
        /// <param name="rule">
        ///   The modeling rule for which to obtain the node ID.
        /// </param>
        /// <returns>
        ///   The ID of the node that corresponds to the specified modeling rule;
        ///   or <c>null</c>, if no node ID is associated with the given rule.
        /// </returns>
        public static OpcNodeId GetNodeId(OpcModellingRule rule)
        {
            if (rule == OpcModellingRule.Mandatory) {
                return MandatoryId;
            }

            if (rule == OpcModellingRule.Optional) {
                return OptionalId;
            }

            if (rule == OpcModellingRule.ExposesItsArray) {
                return ExposesItsArrayId;
            }

            if (rule == OpcModellingRule.OptionalPlaceholder) {
                return OptionalPlaceholderId;
            }

            if (rule == OpcModellingRule.MandatoryPlaceholder) {
                return MandatoryPlaceholderId;
            }

            // Rules outside the five known ones map to null rather than throwing.
            return null;
        }
    }
}
