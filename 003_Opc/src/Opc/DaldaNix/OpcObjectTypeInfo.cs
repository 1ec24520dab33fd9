namespace Opc.DaldaNix {
    /// <summary>
    /// Represents metadata information about the structure of an object type.
    /// </summary>
    public abstract class OpcObjectTypeInfo : OpcNodeTypeInfo {

        /// <summary>
        /// The constructor is private protected, so only types in this assembly can derive from it.
        /// </summary>
        private protected OpcObjectTypeInfo(OpcNodeTypeSystem typeSystem, OpcNodeId id, OpcName name) : 
            base (typeSystem, id, name) { }


        /// <summary>Gets the kind of this node metadata.</summary>
        public sealed override OpcNodeCategory Category => OpcNodeCategory.ObjectType;
    }
}
