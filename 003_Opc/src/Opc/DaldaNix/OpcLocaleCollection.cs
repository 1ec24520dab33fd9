using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Opc.DaldaNix {

    /// Represents a collection of locale identifiers.
    public class OpcLocaleCollection : Collection<String> {

        /// Initializes a new instance of the OpcLocaleCollection class.
        public OpcLocaleCollection() { }

        /// Initializes a new instance of the OpcLocaleCollection class.
        ///  A list to wrap.
        public OpcLocaleCollection(IList<String> list) : base(list) { }

        /// Adds an object to the end of the collection.
        ///  The culture information to add to the collection.
        public void Add(CultureInfo culture) {

            Guard.ThrowIfNullDeep(culture, nameof(culture), false);

            // Only the culture name is stored, for example "de-DE". The invariant culture has the
            // empty name and is added as "".
            base.Add(culture.Name);
        }
    }
}
