using System;
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>Represents a collection of OPC results.</summary>
    public class OpcResultCollection : OpcResultCollection<OpcResult, Opc.Ua.ServiceResult, List<Opc.Ua.ServiceResult>>
    {
        /// <summary>
        /// Never assigned in this class, so items are created without a service context unless it
        /// is set elsewhere.
        /// </summary>
        private ServiceKind? resultContext;


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcResultCollection"/> class.
        /// </summary>
        public OpcResultCollection() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcResultCollection"/> class.
        /// </summary>
        /// <param name="list">The generic list to be wrapped.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="list"/> is <c>null</c>.</exception>
        public OpcResultCollection(IList<OpcResult> list) : base(list) { }


        /// <summary>
        /// Called when an item is wrapped from native content, so every item carries the
        /// collection's service context.
        /// </summary>
        private protected override OpcResult CreateItem(Opc.Ua.ServiceResult content) {
            return new OpcResult(content, this.resultContext);
        }
    }
}
