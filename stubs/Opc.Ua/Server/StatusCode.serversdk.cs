// Stand-in of the OPC UA stack, written from the callers in this project.
namespace Opc.Ua
{
    public partial struct StatusCode
    {
        /// <summary>Whether the code is good.</summary>
        public bool IsGood() => IsGood(this);

        /// <summary>Converts the SDK's status code (as the server's exception handlers cast it).</summary>
        public static explicit operator StatusCode(Opc.DaldaNix.OpcStatusCode code) => new StatusCode((uint)code);
    }
}
