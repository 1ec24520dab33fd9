/*
 * Extends the data item property list with the analog entries EngineeringUnits, EURange and
 * InstrumentRange, each produced only when its value is non-null. These entries carry
 * OpcAttribute.Value and a null converter, unlike Definition and ValuePrecision in the base list,
 * which supply node factories.
 */
namespace Opc.DaldaNix
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// Provides a command that instructs the server to add a new <see cref="OpcAddAnalogItemNode"/> instance within the server address space.
    /// </summary>
    [DebuggerDisplay("Add.AnalogItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public partial class OpcAddAnalogItemNode : OpcAddDataItemNode
    {
        #region Private methods for PROPERTIES

        private protected sealed override IEnumerable<(String name, OpcAttribute attribute, Object value, Func<OpcNodeId, OpcAddNode> converter)> GetProperties()
        {
            // Base entries are yielded first, so inherited properties come before the analog ones
            // in the sequence.
            foreach (var property in base.GetProperties()) {
                yield return property;
            }

            if (EngineeringUnit != null) {
                yield return ("EngineeringUnits", OpcAttribute.Value, EngineeringUnit, null);
            }

            if (EngineeringUnitRange != null) {
                yield return ("EURange", OpcAttribute.Value, EngineeringUnitRange, null);
            }

            if (InstrumentRange != null) {
                yield return ("InstrumentRange", OpcAttribute.Value, InstrumentRange, null);
            }
        }

        #endregion
    }
}
