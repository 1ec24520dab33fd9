// Stand-in of the OPC UA stack, written from the callers in this project.
namespace Opc.Ua
{
    public partial struct StatusCode
    {
        /// <summary>Whether the code is good.</summary>
        public bool IsGood() => IsGood(this);
    }
}
