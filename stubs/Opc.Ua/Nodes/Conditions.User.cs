// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source):
// the name of the user a condition records with a comment.
namespace Opc.Ua
{
    public partial class ConditionState
    {
        static partial void ReadUserName(ISystemContext context, ref string name)
        {
            name = context?.UserIdentity?.DisplayName;
        }
    }
}
