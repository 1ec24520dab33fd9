namespace Opc.DaldaNix
{
    public abstract partial class OpcNodeTypeSystem
    {
        #region Methods

        /// <summary>
        /// Gets the object type info of the event type with the id given; a system that knows no
        /// event types returns null.
        /// </summary>
        internal virtual OpcObjectTypeInfo GetEventType(OpcNodeId typeId) => null;

        #endregion
    }
}
