using System;

namespace Opc.DaldaNix
{
    public abstract partial class OpcNodeTypeSystem
    {
        #region Properties

        /// <summary>
        /// Gets the context the types of this system are read in.
        /// </summary>
        public virtual OpcContext Context => OpcContext.Empty;

        #endregion

        #region Methods

        /// <summary>
        /// Adds the type to the cached types; a type with the same id is replaced.
        /// </summary>
        protected void AddType(OpcNodeTypeInfo type)
        {
            lock (this._cachedTypesByIdLock)
            {
                this._cachedTypesById[type.TypeId] = type;
            }
        }

        /// <summary>
        /// Removes the type from the cached types.
        /// </summary>
        protected void RemoveType(OpcNodeTypeInfo type)
        {
            lock (this._cachedTypesByIdLock)
            {
                this._cachedTypesById.Remove(type.TypeId);
            }
        }

        #endregion
    }
}
