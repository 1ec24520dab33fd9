// Stand-in of the OPC UA stack, written from this project's callers: the names the node contexts
// need from other parts of the stand-in (their members are written by those parts).
namespace Opc.Ua
{
    /// <summary>The identity of a user.</summary>
    public partial interface IUserIdentity
    {
    }

    /// <summary>Makes encodeable objects from their type ids.</summary>
    public partial interface IEncodeableFactory
    {
    }

    public partial class EncodeableFactory : IEncodeableFactory
    {
    }
}
