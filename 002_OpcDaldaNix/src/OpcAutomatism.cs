namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the automatism for handling tasks.
    /// </summary>
    public static class OpcAutomatism
    {
        /// <summary>
        /// These are process-wide static switches with no synchronization, so changes after startup
        /// are seen by every component.
        /// </summary>
        private static bool _alwaysParseStringIdentifiers;
        private static bool _assignDefaultNamespaceOfManager;
        private static bool _useDynamic;
        private static bool _useDynamicTypeRegistration;

        /// <summary>
        /// These are the documented defaults; the XML docs on each property must match them.
        /// </summary>
        static OpcAutomatism()
        {
            AlwaysParseStringIdentifiers = false;
            AssignDefaultNamespaceOfManager = true;
            UseDynamic = false;
            UseDynamicTypeRegistration = true;
        }

        /// <summary>
        /// Always parses the unique identifier to a string value if the node 
        /// id was previously created with the node identifier string value. 
        /// The default is <see langword="false"/>.
        /// </summary>
        public static bool AlwaysParseStringIdentifiers
        {
            get => _alwaysParseStringIdentifiers;
            set => _alwaysParseStringIdentifiers = value;
        }

        /// <summary>
        /// Assigns the default namespace to a <see cref="OpcUnitTypeManager"/> 
        /// that was constructed without a namespace index. 
        /// The default is <see langword="true"/>.
        /// </summary>
        public static bool AssignDefaultNamespaceOfManager
        {
            get => _assignDefaultNamespaceOfManager;
            set => _assignDefaultNamespaceOfManager = value;
        }

        /// <summary>
        /// Automatically uses the <see cref="OpcDynamicUnitType"/> class 
        /// when it is appropriate, otherwise it uses the <see cref="OpcUnitType"/> class. 
        /// The default is <see langword="false"/>.
        /// </summary>
        public static bool UseDynamic
        {
            get => _useDynamic;
            set => _useDynamic = value;
        }

        /// <summary>
        /// Automatically registers encodeable types in the client 
        /// encoder context. 
        /// The default is <see langword="true"/>.
        /// </summary>
        public static bool UseDynamicTypeRegistration
        {
            get => _useDynamicTypeRegistration;
            set => _useDynamicTypeRegistration = value;
        }

        /// <summary>
        /// Creates the specific node classes rather than the generic ones for the nodes of imported
        /// node sets. The default is <see langword="false"/>.
        /// </summary>
        internal static bool UseNonGenericNodeInstances
        {
            get;
            set;
        }
    }
}
