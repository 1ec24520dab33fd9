/*
 * Gives a lightweight read-only view of a variable state: access levels, value rank, array
 * dimensions, data type id and value. Array dimensions and the data type id are wrapped on demand.
 * They are wrapped again whenever the state's current object differs from the one the cached
 * wrapper holds. Value unwraps extension objects into their bodies.
 */
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("{Category}, Name = {DisplayName}, Value = {Value}")]
    internal class OpcVariableNodeLight
        : OpcNodeLight, IOpcVariableNodeInfo, IOpcNodeContainer<BaseVariableState>
    {
        private readonly BaseVariableState content;
        /// <summary>
        /// Cached wrapper; ArrayDimensions compares its content with the state's current collection
        /// to notice when the collection is replaced.
        /// </summary>
        private OpcArrayDimensions arrayDimensions;
        private OpcNodeId dataTypeId;

        protected internal OpcVariableNodeLight(BaseVariableState content)
            : base(content)
        {
            OpcValidation.Current.Assert(content, nameof(content));

            this.content = content;

            // The wrapper is built up front only when the state has dimensions; otherwise it stays
            // null until ArrayDimensions is read.
            var arrayDimensions = content.ArrayDimensions;
            if (arrayDimensions != null)
            {
                this.arrayDimensions = new OpcArrayDimensions(arrayDimensions);
            }
        }

        #region IOpcVariableNodeInfo Properties

        public OpcArrayDimensions ArrayDimensions
        {
            get
            {
                // When the state has no dimensions and the cache is null, both sides are null, so
                // no wrapper is built and null is returned.
                if (arrayDimensions?.GetContent() != content.ArrayDimensions)
                {
                    arrayDimensions = new OpcArrayDimensions(content.ArrayDimensions);
                }

                return arrayDimensions;
            }
        }

        public OpcAccessLevel AccessLevel
        {
            get { return (OpcAccessLevel)content.AccessLevel; }
        }

        BaseVariableState IOpcContainer<BaseVariableState>.Content
        {
            get { return content; }
        }

        public OpcNodeId DataTypeId
        {
            get
            {
                // The wrapper is rebuilt whenever the state's DataType no longer matches the id it
                // wraps.
                if (dataTypeId.GetContent() != content.DataType)
                {
                    dataTypeId = content.DataType.AsPresenter();
                }

                return dataTypeId;
            }
        }

        public OpcAccessLevel UserAccessLevel
        {
            get { return (OpcAccessLevel)content.UserAccessLevel; }
        }

        public object Value
        {
            get
            {
                var value = content.Value;
                if (value == null)
                {
                    return null;
                }
                // A single ExtensionObject yields its Body, and an ExtensionObject array yields an
                // object array of bodies. Any other value, including other arrays, is returned as
                // stored.
                if (value is ExtensionObject extensionObject)
                {
                    return extensionObject.Body;
                }
                return value is ExtensionObject[] array
                    ? array.Select(entry => entry.Body).ToArray()
                    : value;
            }
        }

        public int ValueRank
        {
            get { return content.ValueRank; }
        }

        #endregion
    }
}
