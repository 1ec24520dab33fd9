using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of locales (or culture names).
    /// </summary>
    public class OpcLocaleCollection :
        Collection<string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcLocaleCollection"/> class.
        /// </summary>
        public OpcLocaleCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcLocaleCollection"/> class
        /// using the specified collection of locales (or culture names).
        /// </summary>
        /// <param name="list">An <see cref="IList{T}"/> of <see cref="string"/> values used to populate the collection.</param>
        public OpcLocaleCollection(IList<string> list)
            : base(list)
        {
        }

        /// <summary>
        /// Adds the invariant name of the specified culture.
        /// </summary>
        /// <param name="culture">The culture.</param>
        public void Add(CultureInfo culture)
        {
            // Stores the culture's name; the invariant culture's name is the empty string.
            ArgumentValidator.NotNull(culture, nameof(culture), false);

            this.Add(culture.Name);
        }
    }
}
