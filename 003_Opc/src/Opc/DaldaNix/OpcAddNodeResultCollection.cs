using System.Collections.Generic;

namespace Opc.DaldaNix
{
    using UaAddNodeResult = Opc.Ua.AddNodesResult;
    using UaAddNodeResultCollection = Opc.Ua.AddNodesResultCollection;

    /// <summary>
    /// Contains a list of results for an attempt to add a new entity to a
    /// server's address space.
    /// </summary>
    public class OpcAddNodeResultCollection : OpcResultCollection<OpcAddNodeResult, UaAddNodeResult, UaAddNodeResultCollection>
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcAddNodeResultCollection"/> class.
        /// </summary>
        public OpcAddNodeResultCollection()
        { }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcAddNodeResultCollection"/> class.
        /// </summary>
        /// <param name="list">
        /// The list of results to initially add from.
        /// </param>
        public OpcAddNodeResultCollection(IList<OpcAddNodeResult> list)
            : base(list)
        { }

        /// <summary>
        /// Each server result is wrapped by CreateItem without a command; the command is assigned
        /// afterwards through Assign.
        /// </summary>
        internal OpcAddNodeResultCollection(UaAddNodeResultCollection list)
            : base(list)
        { }

        #region Methods
        /// <summary>
        /// Items built this way have no command, so they yield no deferred children or writes until
        /// one is assigned.
        /// </summary>
        private protected override OpcAddNodeResult CreateItem(UaAddNodeResult container) =>
            new OpcAddNodeResult(container);
        #endregion
    }
}
