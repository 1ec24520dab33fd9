namespace Opc.DaldaNix
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// Provides a command that instructs the server to add a new <see cref="OpcAddDataItemNode"/> instance within the server address space.
    /// </summary>
    [DebuggerDisplay("Add.DataItemNode: {DisplayName} = {Value} (Id = {NodeId})")]
    public partial class OpcAddDataItemNode : OpcAddVariableNode
    {
        #region Private methods for PROPERTIES

        /// <summary>
        /// Base properties are yielded first so variable attributes precede the data item ones.
        /// </summary>
        private protected override IEnumerable<(String name, OpcAttribute attribute, Object value, Func<OpcNodeId, OpcAddNode> converter)> GetProperties()
        {
            foreach (var property in base.GetProperties()) {
                yield return property;
            }

            // Definition and ValuePrecision pass their property node factories as converters; ValuePrecision is
            // unwrapped with .Value because it is nullable and was checked for null.
            if (Definition != null) {
                yield return ("Definition", OpcAttribute.Value, Definition, CreateDefinitionNode);
            }

            if (ValuePrecision != null) {
                yield return ("ValuePrecision", OpcAttribute.Value, ValuePrecision.Value, CreateValuePrecisionNode);
            }
        }

        #endregion
    }
}
