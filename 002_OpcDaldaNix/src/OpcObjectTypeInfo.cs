namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents metadata information about an object type.
    /// </summary>
    public abstract class OpcObjectTypeInfo : OpcNodeTypeInfo
    {
        /// <summary>
        /// The constructor is private protected, so only classes derived from this type inside the
        /// same assembly can create object type info.
        /// </summary>
        private protected OpcObjectTypeInfo(OpcNodeTypeSystem system, OpcNodeId id, OpcName name) :
            base(system, id, name) { }


        /// <summary>
        /// Gets the category assigned to this object type.
        /// </summary>
        public sealed override OpcNodeCategory Category => OpcNodeCategory.ObjectType;
    }
}
