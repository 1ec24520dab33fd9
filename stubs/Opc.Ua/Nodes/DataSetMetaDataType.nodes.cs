// Stand-in of the OPC UA stack, written from this project's callers: the name the UADP reader
// handler needs (its members are written by the service structures part).
namespace Opc.Ua
{
    /// <summary>The metadata of a data set.</summary>
    public partial class DataSetMetaDataType
    {
    }
}
