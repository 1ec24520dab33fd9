// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source):
// the executable attributes a method's Handle may give.
namespace Opc.Ua
{
    public partial class MethodState
    {
        partial void ReadExecutable(ISystemContext context, bool user, ref bool executable, ref ServiceResult result)
        {
            if (user && Handle is INodeUserExecutableProvider userProvider)
            {
                result = userProvider.Read(context, this, ref executable);
            }
            else if (!user && Handle is INodeExecutableProvider provider)
            {
                result = provider.Read(context, this, ref executable);
            }
        }
    }
}
