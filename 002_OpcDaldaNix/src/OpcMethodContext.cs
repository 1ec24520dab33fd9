namespace Opc.DaldaNix
{
    using Opc.Ua;

    /// <summary>
    ///   Represents a <see cref="OpcNodeContext{T}"/> instance
    ///   that wraps a method node information when calling a method node
    ///   on an OPC UA server.
    /// </summary>
    public class OpcMethodContext
        : OpcNodeContext<OpcMethodNode>
    {
        private OpcResult result;
        private readonly object target;

        internal OpcMethodContext(
            IOpcApplicationInstance application,
            ISystemContext context,
            OpcMethodNode node)
            : base(
                application,
                context,
                node)
        {
            // A call counts as Good unless the command sets another result.
            this.result = OpcStatusCode.Good;
        }

        internal OpcMethodContext(
            IOpcApplicationInstance application,
            ISystemContext context,
            OpcMethodNode node,
            object target)
            : this(
                application,
                context,
                node)
        {
            // Stays null when the constructor without a target is used.
            this.target = target;
        }

        /// <summary>
        ///   Gets or sets the result of the method call.
        /// </summary>
        public OpcResult Result
        {
            get => this.result;
            // Assigning null resets the result to Good, so the getter never returns null.
            set => this.result = value ?? OpcStatusCode.Good;
        }

        /// <summary>
        ///   Gets the target object of this method call.
        /// </summary>
        public object Target => this.target;
    }
}
