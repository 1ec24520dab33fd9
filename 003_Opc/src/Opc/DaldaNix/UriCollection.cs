namespace Opc.DaldaNix
{
    using System;
    using System.Collections.Generic;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    ///   The class that defines a typed colleciton of <see cref="Uri"/> instances.
    /// </summary>
    public class UriCollection
        : System.Collections.ObjectModel.Collection<Uri>
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="UriCollection"/> class.
        /// </summary>
        public UriCollection()
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="UriCollection"/> class with the specified list.
        /// </summary>
        /// <param name="list">The list of <see cref="Uri"/> instances.</param>
        public UriCollection(IList<Uri> list)
            : base(list)
        { }
    }
}
