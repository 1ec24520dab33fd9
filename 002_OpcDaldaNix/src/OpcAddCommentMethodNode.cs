using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a method node that adds a comment to an event (the AddComment, Acknowledge and Confirm
    /// methods of conditions).
    /// </summary>
    public class OpcAddCommentMethodNode : OpcMethodNode, IOpcContainer<AddCommentMethodState>, IOpcContainer
    {
        #region Internal Constructors

        internal OpcAddCommentMethodNode(AddCommentMethodState content, AddCommentCallback callback)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : default(OpcName), callback) { }

        internal OpcAddCommentMethodNode(AddCommentMethodState content, OpcName name, AddCommentCallback callback)
            : this(content, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : default(OpcNodeId), callback) { }

        internal OpcAddCommentMethodNode(AddCommentMethodState content, OpcName name, OpcNodeId id, AddCommentCallback callback)
            : base(content, name, id, callback) { }

        #endregion

        AddCommentMethodState IOpcContainer<AddCommentMethodState>.Content => this.GetState<AddCommentMethodState>();

        /// <summary>
        /// Represents the method called with the identifier of the event and the comment.
        /// </summary>
        [CLSCompliant(false)]
        public delegate void AddCommentCallback(
            OpcMethodContext context,
            [OpcArgument("EventId", Description = "The identifier of the event to comment.")]
            byte[] eventId,
            [OpcArgument("Comment", Description = "The comment to add to the condition.")]
            OpcText comment);
    }
}
