// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification (NodeIds of namespace 0).
namespace Opc.Ua
{
    /// <summary>The ids of the standard Method nodes.</summary>
    public static partial class MethodIds
    {
        public static readonly NodeId ConditionType_Enable = new NodeId(9027u);
        public static readonly NodeId ConditionType_Disable = new NodeId(9028u);
        public static readonly NodeId ConditionType_AddComment = new NodeId(9029u);
        public static readonly NodeId DialogConditionType_Respond = new NodeId(9069u);
        public static readonly NodeId AcknowledgeableConditionType_Acknowledge = new NodeId(9111u);
        public static readonly NodeId AcknowledgeableConditionType_Confirm = new NodeId(9113u);
        public static readonly NodeId AlarmConditionType_ShelvingState_Unshelve = new NodeId(9211u);
        public static readonly NodeId AlarmConditionType_ShelvingState_OneShotShelve = new NodeId(9212u);
        public static readonly NodeId AlarmConditionType_ShelvingState_TimedShelve = new NodeId(9213u);
        public static readonly NodeId FileType_Open = new NodeId(11580u);
        public static readonly NodeId FileType_Close = new NodeId(11583u);
        public static readonly NodeId FileType_Read = new NodeId(11585u);
        public static readonly NodeId FileType_Write = new NodeId(11588u);
        public static readonly NodeId FileType_GetPosition = new NodeId(11590u);
        public static readonly NodeId FileType_SetPosition = new NodeId(11593u);
    }
}
