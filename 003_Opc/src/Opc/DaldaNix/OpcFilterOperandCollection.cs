using System.Collections.ObjectModel;

namespace Opc.DaldaNix {

    /// <summary>
    /// Provides an editable collection of <see cref="OpcFilterOperand"/> objects.
    /// </summary>
    public class OpcFilterOperandCollection : Collection<OpcFilterOperand> {

        /// <summary>
        /// Initializes an instance of <see cref="OpcFilterOperandCollection"/>.
        /// </summary>
        public OpcFilterOperandCollection() {
        }

    }

}
