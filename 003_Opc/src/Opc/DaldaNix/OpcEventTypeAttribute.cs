using System;

namespace Opc.DaldaNix
{
    /// <summary>Represents the event type description of an OPC UA event node.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class OpcEventTypeAttribute : Attribute
    {
        private Type type;
        private readonly OpcNodeId id;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the event type description that is described by the specified event type.
        /// </summary>
        /// <param name="type">The event type which provides the event type identifier.</param>
        public OpcEventTypeAttribute(Type type)
        {
            // Leaves Id null, so registering by attribute rejects this form.
            this.type = type;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the event type description that is described by the specified binary
        /// event type identifier, the server's model will be used by default.
        /// </summary>
        /// <param name="id">The binary identifier that describes the event type.</param>
        public OpcEventTypeAttribute(byte[] id)
        {
            // Without a namespace the identifier uses the default namespace.
            this.id = new OpcNodeId(id);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the event type description that is described by the specified binary
        /// event type identifier and namespace index.
        /// </summary>
        /// <param name="id">The binary identifier that describes the event type.</param>
        /// <param name="namespaceIndex">The index of the namespace that defines the node.</param>
        public OpcEventTypeAttribute(byte[] id, int namespaceIndex)
        {
            this.id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the event type description that is described by the specified binary
        /// event type identifier and namespace URI.
        /// </summary>
        /// <param name="id">The binary identifier that describes the event type.</param>
        /// <param name="namespaceUri">The URI of the namespace that defines the node.</param>
        public OpcEventTypeAttribute(byte[] id, string namespaceUri)
        {
            // The URI is parsed here, so a malformed URI fails when the attribute is read via
            // reflection, not at compile time.
            this.id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the event type description that is described by the specified numeric
        /// event type identifier, the server's model will be used by default.
        /// </summary>
        /// <param name="id">The numeric identifier that describes the event type.</param>
        public OpcEventTypeAttribute(int id)
        {
            this.id = new OpcNodeId(id);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the event type description that is described by the specified numeric
        /// event type identifier and namespace index.
        /// </summary>
        /// <param name="id">The numeric identifier that describes the event type.</param>
        /// <param name="namespaceIndex">The index of the namespace that defines the node.</param>
        public OpcEventTypeAttribute(int id, int namespaceIndex)
        {
            this.id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the event type description that is described by the specified numeric
        /// event type identifier and namespace URI.
        /// </summary>
        /// <param name="id">The numeric identifier that describes the event type.</param>
        /// <param name="namespaceUri">The URI of the namespace that defines the node.</param>
        public OpcEventTypeAttribute(int id, string namespaceUri)
        {
            this.id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the event type description that is described by the specified numeric
        /// event type identifier, the server's model will be used by default.
        /// </summary>
        /// <param name="id">The numeric identifier that describes the event type.</param>
        public OpcEventTypeAttribute(uint id)
        {
            this.id = new OpcNodeId(id);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the event type description that is described by the specified numeric
        /// event type identifier and namespace index.
        /// </summary>
        /// <param name="id">The numeric identifier that describes the event type.</param>
        /// <param name="namespaceIndex">The index of the namespace that defines the node.</param>
        public OpcEventTypeAttribute(uint id, int namespaceIndex)
        {
            this.id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the event type description that is described by the specified numeric
        /// event type identifier and namespace URI.
        /// </summary>
        /// <param name="id">The numeric identifier that describes the event type.</param>
        /// <param name="namespaceUri">The URI of the namespace that defines the node.</param>
        public OpcEventTypeAttribute(uint id, string namespaceUri)
        {
            this.id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the event type description that is described by the specified string
        /// event type identifier.
        /// </summary>
        /// <param name="id">The string identifier that describes the event type.</param>
        public OpcEventTypeAttribute(string id)
        {
            // Goes through FromStringIdentifier rather than the constructor, so the string is
            // taken as a plain string identifier.
            this.id = OpcNodeId.FromStringIdentifier(id);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the event type description that is described by the specified string
        /// event type identifier and namespace index.
        /// </summary>
        /// <param name="id">The string identifier that describes the event type.</param>
        /// <param name="namespaceIndex">The index of the namespace that defines the node.</param>
        public OpcEventTypeAttribute(string id, int namespaceIndex)
        {
            this.id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the event type description that is described by the specified string
        /// event type identifier and namespace URI.
        /// </summary>
        /// <param name="id">The string identifier that describes the event type.</param>
        /// <param name="namespaceUri">The URI of the namespace that defines the node.</param>
        public OpcEventTypeAttribute(string id, string namespaceUri)
        {
            this.id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        /// <summary>
        /// Gets the event type identifier that describes the event type.
        /// </summary>
        /// <value>The event type identifier that describes the event type.</value>
        public OpcNodeId Id => id;

        /// <summary>Gets or sets the type of the event.</summary>
        public Type Type
        {
            // An unset type reads as OpcEvent, never null.
            get => type ?? typeof(OpcEvent);
            set => type = value;
        }
    }
}
