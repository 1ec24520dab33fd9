using Opc.Ua;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides a set of properties that represent the result of a <see cref="OpcTranslatePath" />.
    /// </summary>
    public class OpcTranslatePathResult
        : OpcResult,
          IOpcContainer<BrowsePathResult>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly BrowsePathResult content;
        private OpcTranslatePath? command;
        private readonly OpcReadOnlyNodeIdCollection nodeIds;

        /// <summary>
        /// The status passed to the base is taken from the content, falling back to Good before the
        /// null check below runs.
        /// </summary>
        internal OpcTranslatePathResult(BrowsePathResult content)
            : base(new ServiceResult(content?.StatusCode ?? (StatusCode)StatusCodes.Good), ServiceId.TranslateBrowsePathsToNodeIds)
        {
            Guard.ThrowIfNullDeep(content, nameof(content), false);
            this.content = content;

            // extract all resolved target node ids
            // into a readonly collection for easier access
            var nodeIdList = new OpcNodeIdCollection();
            // Only fully resolved targets are kept; partial matches stop at some element and are
            // left out of NodeIds.
            foreach (BrowsePathTarget target in this.content.Targets)
            {
                // target id is relevant only, if no remaining path index
                // is specified (= all paths have been visited)
                if (target.RemainingPathIndex == uint.MaxValue)
                {
                    nodeIdList.Add((OpcNodeId)target.TargetId);
                }
            }

            // build readonly node id collection on target node ids
            this.nodeIds = new OpcReadOnlyNodeIdCollection(nodeIdList);
        }

        /// <summary>
        /// Pairs the result with the command that produced it, so Command is only set through this
        /// path or SetCommand.
        /// </summary>
        internal OpcTranslatePathResult(BrowsePathResult content, OpcTranslatePath command)
            : this(content)
        {
            Guard.ThrowIfNullDeep(command, nameof(command), false);
            SetCommand(command);
        }

        /// <summary>
        /// Gets the command that initiated the result.
        /// </summary>
        public OpcTranslatePath? Command
        {
            get { return this.command; }
        }

        internal void SetCommand(OpcTranslatePath? command)
        {
            this.command = command;
        }

        BrowsePathResult IOpcContainer<BrowsePathResult>.Content
        {
            get { return this.content; }
        }

        object IOpcContainer.Content
        {
            get { return this.content; }
        }

        /// <inheritdoc />
        public override OpcText? Description
        {
            get
            {
                var description = base.Description;

                // This branch is taken only when the base reports both bad and good at once, which
                // marks a partial failure; the text is extended rather than replaced.
                if (IsBad && IsGood)
                {
                    if (description is null || description.IsNull)
                    {
                        description = (OpcText)"A subordinated operation failed.";
                    }
                    else
                    {
                        description = (OpcText)((string)description + " In spite of that a subordinated operation failed.");
                    }
                }

                return description;
            }
        }

        /// <summary>
        /// Gets the first node id of the address space that the browse path names resolve to.
        /// </summary>
        public OpcNodeId? NodeId
        {
            // Null when no target resolved fully, even though the status may still be good.
            get { return this.nodeIds.FirstOrDefault(); }
        }

        /// <summary>
        /// Gets a read-only list of node ids of the address space that the browse path names resolve to.
        /// </summary>
        public OpcReadOnlyNodeIdCollection NodeIds
        {
            get { return this.nodeIds; }
        }
    }
}
