// Stand-in of the OPC UA stack, written from this project's callers (the node manager proxy of an
// OpcNodeManager): the parsed index ranges and processed flags the server keeps on the items of a
// request, the default view, and the copy of an aggregate configuration.
namespace Opc.Ua
{
    public partial class ReadValueId
    {
        /// <summary>Whether a node manager has handled the item.</summary>
        public bool Processed { get; set; }

        private NumericRange? parsedIndexRange;

        /// <summary>The index range parsed (from IndexRange until one is set).</summary>
        public NumericRange ParsedIndexRange
        {
            get { return parsedIndexRange ?? NumericRange.Parse(IndexRange); }
            set { parsedIndexRange = value; }
        }
    }

    public partial class WriteValue
    {
        /// <summary>Whether a node manager has handled the item.</summary>
        public bool Processed { get; set; }

        private NumericRange? parsedIndexRange;

        /// <summary>The index range parsed (from IndexRange until one is set).</summary>
        public NumericRange ParsedIndexRange
        {
            get { return parsedIndexRange ?? NumericRange.Parse(IndexRange); }
            set { parsedIndexRange = value; }
        }
    }

    public partial class HistoryReadValueId
    {
        private NumericRange? parsedIndexRange;

        /// <summary>The index range parsed (from IndexRange until one is set).</summary>
        public NumericRange ParsedIndexRange
        {
            get { return parsedIndexRange ?? NumericRange.Parse(IndexRange); }
            set { parsedIndexRange = value; }
        }
    }

    public partial class ViewDescription
    {
        /// <summary>Whether the view is the whole address space (none given).</summary>
        public static bool IsDefault(ViewDescription view)
        {
            return view == null || NodeId.IsNull(view.ViewId);
        }
    }

    public partial class AggregateConfiguration
    {
        /// <summary>A shallow copy.</summary>
        public new object MemberwiseClone()
        {
            return base.MemberwiseClone();
        }
    }
}
