/*
 * Marks a class, struct or enum with the node id of its OPC data type, plus an optional
 * description and namespace URI. Twelve constructors accept a byte array, int, uint or string id,
 * each alone, with a namespace index or with a namespace URI. Every constructor sets
 * UseDataTypeDescription to true, so it is false only when set explicitly. GetNamespace gives
 * priority to the NamespaceUri property over the id's own namespace.
 */
using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Only one such attribute is allowed per type, and it is not inherited, so a derived type must
    /// carry its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum,
                    AllowMultiple = false, Inherited = false)]
    public class OpcDataTypeAttribute : Attribute
    {
        private readonly OpcNodeId m_id;

        private string m_description;
        private string m_namespaceUri;
        private bool   m_useDataTypeDescription;

        public OpcDataTypeAttribute(byte[] id)
        {
            this.m_id = new OpcNodeId(id);
            this.UseDataTypeDescription = true;
        }

        public OpcDataTypeAttribute(byte[] id, int namespaceIndex)
        {
            this.m_id = new OpcNodeId(id, namespaceIndex);
            this.UseDataTypeDescription = true;
        }

        /// <summary>
        /// The URI overloads call OpcNamespace.Parse during construction, so whatever Parse does
        /// with a bad URI happens when reflection creates the attribute object.
        /// </summary>
        public OpcDataTypeAttribute(byte[] id, string namespaceUri)
        {
            this.m_id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
            this.UseDataTypeDescription = true;
        }

        public OpcDataTypeAttribute(int id)
        {
            this.m_id = new OpcNodeId(id);
            this.UseDataTypeDescription = true;
        }

        public OpcDataTypeAttribute(int id, int namespaceIndex)
        {
            this.m_id = new OpcNodeId(id, namespaceIndex);
            this.UseDataTypeDescription = true;
        }

        public OpcDataTypeAttribute(int id, string namespaceUri)
        {
            this.m_id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
            this.UseDataTypeDescription = true;
        }

        public OpcDataTypeAttribute(uint id)
        {
            this.m_id = new OpcNodeId(id);
            this.UseDataTypeDescription = true;
        }

        public OpcDataTypeAttribute(uint id, int namespaceIndex)
        {
            this.m_id = new OpcNodeId(id, namespaceIndex);
            this.UseDataTypeDescription = true;
        }

        public OpcDataTypeAttribute(uint id, string namespaceUri)
        {
            this.m_id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
            this.UseDataTypeDescription = true;
        }

        /// <summary>
        /// A lone string id goes through FromStringIdentifier, whereas the other two string
        /// overloads pass it straight to the OpcNodeId constructor.
        /// </summary>
        public OpcDataTypeAttribute(string id)
        {
            this.m_id = OpcNodeId.FromStringIdentifier(id);
            this.UseDataTypeDescription = true;
        }

        public OpcDataTypeAttribute(string id, int namespaceIndex)
        {
            this.m_id = new OpcNodeId(id, namespaceIndex);
            this.UseDataTypeDescription = true;
        }

        public OpcDataTypeAttribute(string id, string namespaceUri)
        {
            this.m_id = new OpcNodeId(id, OpcNamespace.Parse(namespaceUri));
            this.UseDataTypeDescription = true;
        }

        public OpcNodeId Id
        {
            get { return this.m_id; }
        }

        public string Description
        {
            get { return this.m_description; }
            set { this.m_description = value; }
        }

        /// <summary>
        /// Settable as a named argument and independent of any namespace given to a constructor.
        /// GetNamespace checks it first.
        /// </summary>
        public string NamespaceUri
        {
            get { return this.m_namespaceUri; }
            set { this.m_namespaceUri = value; }
        }

        public bool UseDataTypeDescription
        {
            get { return this.m_useDataTypeDescription; }
            set { this.m_useDataTypeDescription = value; }
        }

        /// <summary>
        /// A null or empty NamespaceUri falls back to Id.Namespace. A non-empty URI that TryParse
        /// rejects returns null rather than the id's namespace, so setting an unparsable URI hides
        /// a valid namespace carried by the id.
        /// </summary>
        public OpcNamespace GetNamespace()
        {
            OpcNamespace result = null;

            var namespaceUri = this.NamespaceUri;

            if (String.IsNullOrEmpty(namespaceUri))
            {
                result = this.Id.Namespace;
            }
            else
            {
                if (OpcNamespace.TryParse(namespaceUri, out var value))
                {
                    result = value;
                }
            }

            return result;
        }
    }
}
