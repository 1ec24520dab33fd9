using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of <see cref="OpcArgument"/> objects.
    /// </summary>
    public class OpcArgumentCollection
        : OpcCollection<OpcArgument, Ua.Argument, Ua.ArgumentCollection>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcArgumentCollection"/> class.
        /// </summary>
        public OpcArgumentCollection() 
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcArgumentCollection"/> 
        /// class to the specified list.
        /// </summary>
        /// <param name="list">
        /// An <see cref="IList{T}"/> object containing the initial arguments.
        /// </param>
        public OpcArgumentCollection(IList<OpcArgument> list) : base(list)
        {
        }

        /// <summary>
        /// Wraps an existing native collection, so its items are turned into wrappers through
        /// CreateItem.
        /// </summary>
        private protected OpcArgumentCollection(Ua.ArgumentCollection collection)
            : base(collection)
        {
        }

        #endregion 

        #region OpcCollection<OpcArgument,Argument,ArgumentCollection> Members

        /// <summary>
        /// A null native argument yields a null item rather than a wrapper, so the resulting
        /// collection can hold null entries.
        /// </summary>
        private protected override OpcArgument CreateItem(Ua.Argument collection)
        {
            if (collection == null)
            {
                return null;
            }

            return new OpcArgument(collection);
        }

        #endregion
    }
}
