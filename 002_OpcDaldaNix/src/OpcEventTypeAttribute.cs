using Opc.Ua;

namespace Opc.DaldaNix
{
    using System;

    /// <summary>
    /// Marks an event node with the matching OPC UA type definition.
    /// </summary>
    [System.AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class OpcEventTypeAttribute : Attribute
    {
        /// <summary>
        /// Not readonly because Type has a setter for use as a named attribute argument.
        /// </summary>
        System.Type m_type;
        /// <summary>
        /// Left null when the attribute is built from a type instead of an identifier.
        /// </summary>
        readonly OpcNodeId m_id;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// from which the event type an object type is based from.
        /// </summary>
        public OpcEventTypeAttribute(Type type)
        {
            m_type = type;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the specified identifier value.
        /// </summary>
        public OpcEventTypeAttribute(byte[] id)
        {
            m_id = new OpcNodeId(id);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the specified identifier value and namespace index.
        /// </summary>
        public OpcEventTypeAttribute(byte[] id, int namespaceIndex)
        {
            m_id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the specified identifier and namespace URI values.
        /// </summary>
        public OpcEventTypeAttribute(byte[] id, string namespaceUri)
        {
            m_id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the specified identifier value.
        /// </summary>
        public OpcEventTypeAttribute(int id)
        {
            m_id = new OpcNodeId(id);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the specified identifier and namespace index.
        /// </summary>
        public OpcEventTypeAttribute(int id, int namespaceIndex)
        {
            m_id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the specified identifier and namespace URI values.
        /// </summary>
        public OpcEventTypeAttribute(int id, string namespaceUri)
        {
            m_id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the specified identifier value.
        /// </summary>
        public OpcEventTypeAttribute(uint id)
        {
            m_id = new OpcNodeId(id);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the specified identifier and namespace index.
        /// </summary>
        public OpcEventTypeAttribute(uint id, int namespaceIndex)
        {
            m_id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the specified identifier and namespace URI values.
        /// </summary>
        public OpcEventTypeAttribute(uint id, string namespaceUri)
        {
            m_id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the specified identifier value.
        /// </summary>
        public OpcEventTypeAttribute(string id)
        {
            // A single string is parsed as a full node id text, which may carry its own namespace,
            // whereas the overloads taking a namespace use the string as a plain identifier.
            m_id = OpcNodeId.FromText(id);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the specified identifier and namespace index.
        /// </summary>
        public OpcEventTypeAttribute(string id, int namespaceIndex)
        {
            m_id = new OpcNodeId(id, namespaceIndex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEventTypeAttribute"/> class
        /// with the specified identifier and namespace URI values.
        /// </summary>
        public OpcEventTypeAttribute(string id, string namespaceUri)
        {
            m_id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
        }

        /// <summary>
        /// Gets the identifier of the event type.
        /// </summary>
        public OpcNodeId Id
            => m_id;

        /// <summary>
        /// Gets the type of the event type.
        /// </summary>
        public System.Type Type
        {
            // Attributes created from an identifier, or with a null type, report OpcEvent as their
            // event type.
            get => m_type ?? typeof(OpcEvent);
            set => m_type = value;
        }
    }
}
