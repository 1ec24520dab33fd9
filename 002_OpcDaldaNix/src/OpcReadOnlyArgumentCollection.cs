#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of method argument readonly descriptions.
    /// </summary>
    public class OpcReadOnlyArgumentCollection : ReadOnlyCollection<OpcArgument>
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyArgumentCollection"/> class.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="list"/> argument is <b>null</b>.</exception>
        public OpcReadOnlyArgumentCollection(IList<OpcArgument> list)
            : base(list)
        { }

        #endregion
    }
}
