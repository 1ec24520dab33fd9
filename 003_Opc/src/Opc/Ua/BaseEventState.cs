using System.Collections.Generic;
using System.CodeDom.Compiler;
namespace Opc.Ua
{
	#region BaseEventState Class
        #if (!OPCUA_EXCLUDE_BaseEventState)

	/// <summary>
	/// Stores an instance of the BaseEventType ObjectType.
	/// </summary>
    [Android.Runtime.Preserve()]
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
	public partial class BaseEventState : BaseObjectState
	{
	#region IEnumerable Methods
        protected internal override IEnumerable<NodeState> GetChildren()
        {
            if (EventId != null)
            {
                yield return EventId;
            }

            if (EventType != null)
            {
                yield return EventType;
            }

            if (SourceNode != null)
            {
                yield return SourceNode;
            }

            if (SourceName != null)
            {
                yield return SourceName;
            }

            if (Time != null)
            {
                yield return Time;
            }

            if (ReceiveTime != null)
            {
                yield return ReceiveTime;
            }

            if (LocalTime != null)
            {
                yield return LocalTime;
            }

            if (Message != null)
            {
                yield return Message;
            }

            if (Severity != null)
            {
                yield return Severity;
            }

            foreach (NodeState child in base.GetChildren())
            {
                yield return child;
            }
        }
	#endregion
	}
    #endif
		#endregion
}
