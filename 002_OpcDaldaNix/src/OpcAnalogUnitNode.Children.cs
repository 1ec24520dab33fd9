using Opc.Ua;

namespace Opc.DaldaNix
{
    public partial class OpcAnalogUnitNode
    {
        #region Non-Public Fields

        /// <summary>
        /// Browse names of the standard AnalogUnitType properties.
        /// </summary>
        private static readonly OpcName ChildEngineeringUnitNodeName = "EngineeringUnits";
        private static readonly OpcName ChildEngineeringUnitRangeNodeName = "EURange";
        private static readonly OpcName ChildInstrumentRangeNodeName = "InstrumentRange";

        #endregion

        #region Methods

        /// <summary>
        /// Returns the property state of the child with the specified name; nodes are built with
        /// no model, so every child the state holds is kept.
        /// </summary>
        private T EnsureModellingDirective<T>(T property, OpcName name)
            where T : NodeState
        {
            return property;
        }

        #endregion
    }
}
