using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix {
    /// <summary>Represents a generic read-only list of strongly typed OPC results that can be accessed by index (CLS compliant).</summary>
    public class OpcResultReadOnlyCollection : ReadOnlyCollection<OpcResult> {

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcResultReadOnlyCollection"/> class.
        /// </summary>
        /// <param name="list">The generic list to be wrapped.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="list"/> is <c>null</c>.</exception>
        public OpcResultReadOnlyCollection(IList<OpcResult> list) : base(list) {
        }

    }
}
