using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   A collection of <see cref="OpcName" /> objects.
    /// </summary>
    public class OpcNameCollection : OpcCollection<OpcName, QualifiedName, QualifiedNameCollection>
    {
        #region Constructors

        /// <summary>
        ///   Creates a new and empty <see cref="OpcName" /> collection.
        /// </summary>
        public OpcNameCollection()
        {
            // 'base' handles all initialization logic.
        }

        /// <summary>
        ///   Creates a new <see cref="OpcName" /> collection and populates it with the elements
        ///   from the specified list.
        /// </summary>
        /// <param name="list">
        ///   The <see cref="OpcName" />s to insert into the collection.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="list" /> is <see langword="null" />.
        /// </exception>
        public OpcNameCollection(System.Collections.Generic.IList<OpcName> list)
            : base(list)
        {
            // 'base' handles all validation and initialization logic.
        }

        /// <summary>
        /// Wraps an existing stack collection; items are created through CreateItem.
        /// </summary>
        private protected OpcNameCollection(QualifiedNameCollection content)
            : base(content)
        {
            // 'base' handles all initialization logic.
        }

        #endregion

        #region Protected Members

        private protected override OpcName CreateItem(QualifiedName element)
        {
            // Null elements stay null, while elements holding a null name map to the shared
            // OpcName.Null, keeping the two cases apart.
            if (element == null)
                return null;

            if (QualifiedName.IsNull(element))
                return OpcName.Null;

            // Always creates a new wrapper here rather than reusing an existing Handle, so flags
            // set on another wrapper are not carried over.
            return new OpcName(element);
        }

        #endregion
    }
}
