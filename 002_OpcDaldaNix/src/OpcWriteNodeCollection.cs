using System.Collections.ObjectModel;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Represents a list of OPC UA write request to write values of specific OPC UA nodes attributes.
    /// </summary>
    public class OpcWriteNodeCollection : Collection<OpcWriteNode>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcWriteNodeCollection" /> class.
        /// </summary>
        public OpcWriteNodeCollection()
        {
        }

        /// <summary>
        /// Each stack WriteValue is converted in the original order.
        /// </summary>
        internal OpcWriteNodeCollection(WriteValueCollection content)
        {
            // Non-null is required since the collection is enumerated below.
            ArgumentGuard.NotNull(content, nameof(content), false);

            foreach (var element in content)
            {
                Add(new OpcWriteNode(element));
            }
        }
    }
}
