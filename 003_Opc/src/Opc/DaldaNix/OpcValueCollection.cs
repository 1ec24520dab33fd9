using System.Collections.Generic;

using Opc.Ua;

namespace Opc.DaldaNix
{

    /// <summary>
    /// Provides a collection class for <see cref="OpcValue"/> values.
    /// </summary>

    public class OpcValueCollection : OpcValueCollection<OpcValue>
    {

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcValueCollection"/> class.
        /// </summary>
        public OpcValueCollection()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcValueCollection"/> class.
        /// </summary>
        /// <param name="list"> The list of initializing <see cref="OpcValue"/> objects. </param>
        public OpcValueCollection(IList<OpcValue> list) : base(list)
        {
        }

        /// <summary>
        /// The created collection stays bound to the given DataValueCollection, so later edits are
        /// mirrored into it.
        /// </summary>
        internal OpcValueCollection(DataValueCollection content) : base(content)
        {
        }

        internal OpcValueCollection(DataValueCollection content, ConversionOptions? options) : base(content, options)
        {
        }

        #region Protected Methods

        /// <summary>
        /// Calls the internal constructor directly instead of the reflection-based default of the
        /// base class.
        /// </summary>
        internal override OpcValue CreateItem(DataValue content, ConversionOptions? options)
        {
            return new OpcValue(content, options);
        }

        #endregion

    }

}
