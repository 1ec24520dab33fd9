using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix {

    /// <summary>
    /// Provides a read-only collection of <see cref="OpcFilterOperand"/> objects.
    /// </summary>
    public class OpcFilterOperandReadOnlyCollection : ReadOnlyCollection<OpcFilterOperand> {

        /// <summary>
        /// Initializes an instance of <see cref="OpcFilterOperandReadOnlyCollection"/>.
        /// </summary>
        public OpcFilterOperandReadOnlyCollection(IList<OpcFilterOperand> list)
            : base(list) {
        }

    }

}
