namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Report the changes of the value attribute of a node.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Subscribe: {NodeId}:{Attribute}")]
    public class OpcSubscribeNode : Opc.DaldaNix.Services.OpcNodeAttributeServiceCommand
    {
        // MEMBERS

        private readonly OpcMonitoringFilter filter;

        // CONSTRUCTORS

        /// <summary>
        /// Report the changes of the value attribute of a node identified by its byte array identifier.
        /// </summary>
        public OpcSubscribeNode(byte[] nodeId) : base(nodeId) { }
        /// <summary>
        /// Report the changes of the value attribute of a node identified by its GUID identifier.
        /// </summary>
        public OpcSubscribeNode(System.Guid nodeId) : base(nodeId) { }
        /// <summary>
        /// Report the changes of the value attribute of a node identified by its numeric identifier.
        /// </summary>
        public OpcSubscribeNode(int nodeId) : base(nodeId) { }
        /// <summary>
        /// Report the changes of the value attribute of a node identified by its unsigned numeric identifier.
        /// </summary>
        public OpcSubscribeNode(uint nodeId) : base(nodeId) { }
        /// <summary>
        /// Report the changes of the value attribute of a node identified by its string identifier.
        /// </summary>
        public OpcSubscribeNode(string nodeId) : base(nodeId) { }

        /// <summary>
        /// Report the changes of a node attribute identified by its byte array identifier.
        /// </summary>
        public OpcSubscribeNode(byte[] nodeId, Opc.DaldaNix.OpcAttribute attribute) : base(nodeId, attribute) { }
        /// <summary>
        /// Report the changes of a node attribute identified by its GUID identifier.
        /// </summary>
        public OpcSubscribeNode(System.Guid nodeId, Opc.DaldaNix.OpcAttribute attribute) : base(nodeId, attribute) { }
        /// <summary>
        /// Report the changes of a node attribute identified by its numeric identifier.
        /// </summary>
        public OpcSubscribeNode(int nodeId, Opc.DaldaNix.OpcAttribute attribute) : base(nodeId, attribute) { }
        /// <summary>
        /// Report the changes of a node attribute identified by its unsigned numeric identifier.
        /// </summary>
        public OpcSubscribeNode(uint nodeId, Opc.DaldaNix.OpcAttribute attribute) : base(nodeId, attribute) { }
        /// <summary>
        /// Report the changes of a node attribute identified by its string identifier.
        /// </summary>
        public OpcSubscribeNode(string nodeId, Opc.DaldaNix.OpcAttribute attribute) : base(nodeId, attribute) { }

        /// <summary>
        /// Report the changes of the value attribute of a node with an overloaded namespace URI index.
        /// </summary>
        public OpcSubscribeNode(byte[] nodeId, int namespaceIndex) : base(nodeId, namespaceIndex) { }
        /// <summary>
        /// Report the changes of the value attribute of a node with an overloaded namespace URI index.
        /// </summary>
        public OpcSubscribeNode(System.Guid nodeId, int namespaceIndex) : base(nodeId, namespaceIndex) { }
        /// <summary>
        /// Report the changes of the value attribute of a node with an overloaded namespace URI index.
        /// </summary>
        public OpcSubscribeNode(int nodeId, int namespaceIndex) : base(nodeId, namespaceIndex) { }
        /// <summary>
        /// Report the changes of the value attribute of a node with an overloaded namespace URI index.
        /// </summary>
        public OpcSubscribeNode(uint nodeId, int namespaceIndex) : base(nodeId, namespaceIndex) { }
        /// <summary>
        /// Report the changes of the value attribute of a node with an overloaded namespace URI index.
        /// </summary>
        public OpcSubscribeNode(string nodeId, int namespaceIndex) : base(nodeId, namespaceIndex) { }

        /// <summary>
        /// Report the changes of a node attribute with an overloaded namespace URI index.
        /// </summary>
        public OpcSubscribeNode(byte[] nodeId, int namespaceIndex, Opc.DaldaNix.OpcAttribute attribute) : base(nodeId, namespaceIndex, attribute) { }
        /// <summary>
        /// Report the changes of a node attribute with an overloaded namespace URI index.
        /// </summary>
        public OpcSubscribeNode(System.Guid nodeId, int namespaceIndex, Opc.DaldaNix.OpcAttribute attribute) : base(nodeId, namespaceIndex, attribute) { }
        /// <summary>
        /// Report the changes of a node attribute with an overloaded namespace URI index.
        /// </summary>
        public OpcSubscribeNode(int nodeId, int namespaceIndex, Opc.DaldaNix.OpcAttribute attribute) : base(nodeId, namespaceIndex, attribute) { }
        /// <summary>
        /// Report the changes of a node attribute with an overloaded namespace URI index.
        /// </summary>
        public OpcSubscribeNode(uint nodeId, int namespaceIndex, Opc.DaldaNix.OpcAttribute attribute) : base(nodeId, namespaceIndex, attribute) { }
        /// <summary>
        /// Report the changes of a node attribute with an overloaded namespace URI index.
        /// </summary>
        public OpcSubscribeNode(string nodeId, int namespaceIndex, Opc.DaldaNix.OpcAttribute attribute) : base(nodeId, namespaceIndex, attribute) { }


        /// <summary>
        /// Report the changes of the value attribute of a node with a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(byte[] nodeId, OpcMonitoringFilter filter) : base(nodeId) { this.filter = filter; }
        /// <summary>
        /// Report the changes of the value attribute of a node with a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(System.Guid nodeId, OpcMonitoringFilter filter) : base(nodeId) { this.filter = filter; }
        /// <summary>
        /// Report the changes of the value attribute of a node with a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(int nodeId, OpcMonitoringFilter filter) : base(nodeId) { this.filter = filter; }
        /// <summary>
        /// Report the changes of the value attribute of a node with a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(uint nodeId, OpcMonitoringFilter filter) : base(nodeId) { this.filter = filter; }
        /// <summary>
        /// Report the changes of the value attribute of a node with a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(string nodeId, OpcMonitoringFilter filter) : base(nodeId) { this.filter = filter; }

        /// <summary>
        /// Report the changes of the value attribute of a node with an overloaded namespace URI index and a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(byte[] nodeId, int namespaceIndex, OpcMonitoringFilter filter) : base(nodeId, namespaceIndex) { this.filter = filter; }
        /// <summary>
        /// Report the changes of the value attribute of a node with an overloaded namespace URI index and a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(System.Guid nodeId, int namespaceIndex, OpcMonitoringFilter filter) : base(nodeId, namespaceIndex) { this.filter = filter; }
        /// <summary>
        /// Report the changes of the value attribute of a node with an overloaded namespace URI index and a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(int nodeId, int namespaceIndex, OpcMonitoringFilter filter) : base(nodeId, namespaceIndex) { this.filter = filter; }
        /// <summary>
        /// Report the changes of the value attribute of a node with an overloaded namespace URI index and a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(uint nodeId, int namespaceIndex, OpcMonitoringFilter filter) : base(nodeId, namespaceIndex) { this.filter = filter; }
        /// <summary>
        /// Report the changes of the value attribute of a node with an overloaded namespace URI index and a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(string nodeId, int namespaceIndex, OpcMonitoringFilter filter) : base(nodeId, namespaceIndex) { this.filter = filter; }

        /// <summary>
        /// Report the changes of a node attribute with a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(byte[] nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) : base(nodeId, attribute) { this.filter = filter; }
        /// <summary>
        /// Report the changes of a node attribute with a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(System.Guid nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) : base(nodeId, attribute) { this.filter = filter; }
        /// <summary>
        /// Report the changes of a node attribute with a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(int nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) : base(nodeId, attribute) { this.filter = filter; }
        /// <summary>
        /// Report the changes of a node attribute with a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(uint nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) : base(nodeId, attribute) { this.filter = filter; }
        /// <summary>
        /// Report the changes of a node attribute with a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(string nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) : base(nodeId, attribute) { this.filter = filter; }

        /// <summary>
        /// Report the changes of a node attribute with an overloaded namespace URI index and a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(byte[] nodeId, int namespaceIndex, OpcAttribute attribute, OpcMonitoringFilter filter) : base(nodeId, namespaceIndex, attribute) { this.filter = filter; }
        /// <summary>
        /// Report the changes of a node attribute with an overloaded namespace URI index and a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(System.Guid nodeId, int namespaceIndex, OpcAttribute attribute, OpcMonitoringFilter filter) : base(nodeId, namespaceIndex, attribute) { this.filter = filter; }
        /// <summary>
        /// Report the changes of a node attribute with an overloaded namespace URI index and a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(int nodeId, int namespaceIndex, OpcAttribute attribute, OpcMonitoringFilter filter) : base(nodeId, namespaceIndex, attribute) { this.filter = filter; }
        /// <summary>
        /// Report the changes of a node attribute with an overloaded namespace URI index and a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(uint nodeId, int namespaceIndex, OpcAttribute attribute, OpcMonitoringFilter filter) : base(nodeId, namespaceIndex, attribute) { this.filter = filter; }
        /// <summary>
        /// Report the changes of a node attribute with an overloaded namespace URI index and a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(string nodeId, int namespaceIndex, OpcAttribute attribute, OpcMonitoringFilter filter) : base(nodeId, namespaceIndex, attribute) { this.filter = filter; }


        /// <summary>
        /// Report the changes of the value attribute of a node identified by its node ID.
        /// </summary>
        public OpcSubscribeNode(OpcNodeId nodeId) : base(nodeId) { }

        /// <summary>
        /// Report the changes of a node attribute identified by its node ID.
        /// </summary>
        public OpcSubscribeNode(OpcNodeId nodeId, Opc.DaldaNix.OpcAttribute attribute) : base(nodeId, attribute) { }

        /// <summary>
        /// Report the changes of the value attribute of a node identified by its node ID and a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(OpcNodeId nodeId, OpcMonitoringFilter filter) : base(nodeId) { this.filter = filter; }

        /// <summary>
        /// Report the changes of a node attribute identified by its node ID and a monitoring filter.
        /// </summary>
        public OpcSubscribeNode(OpcNodeId nodeId, OpcAttribute attribute, OpcMonitoringFilter filter) : base(nodeId, attribute) { this.filter = filter; }


        // PROPERTIES

        /// <summary>
        /// The filter configuration to use for each monitored item to process.
        /// </summary>
        public OpcMonitoringFilter Filter => this.filter;
        
        // INTERNAL MEMBERS

        internal virtual OpcMonitoredItem CreateMonitoredItem(OpcClient client) { return new OpcMonitoredItem(this.NodeId?.Resolve(client), this.Attribute, this.filter); }
    }
}
