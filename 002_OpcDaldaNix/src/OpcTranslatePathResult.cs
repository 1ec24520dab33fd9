using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Represents the result of translating a path on the <b>OPC UA Server.</b>
    /// </summary>
    public class OpcTranslatePathResult : OpcResult, IOpcContainer<Opc.Ua.BrowsePathResult>, IOpcContainer
    {
        /// <summary>
        ///     Identifies the <see cref="OpcTranslatePath" /> that represents the translate operation
        ///     initiating the current result.
        /// </summary>
        private OpcTranslatePath command;

        /// <summary>
        ///     Identifies the <see cref="Opc.Ua.BrowsePathResult" /> wrapped by the current result.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly Opc.Ua.BrowsePathResult content;

        /// <summary>
        ///     Identifies read-only cached list of <see cref="OpcNodeId" /> objects identifying
        ///     the nodes described by this result.
        /// </summary>
        /// <seealso cref="NodeId" />
        /// <seealso cref="NodeIds" />
        private readonly OpcReadOnlyNodeIdCollection nodeIds;
        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePathResult" /> class
        ///     wrapping the given OPC UA <paramref name="content" />.
        /// </summary>
        /// <param name="content">
        ///     An OPC UA <see cref="Opc.Ua.BrowsePathResult" /> object providing
        ///     the data this result describes.
        /// </param>
        internal OpcTranslatePathResult(Opc.Ua.BrowsePathResult content)
            : base(new Opc.Ua.ServiceResult(content?.StatusCode ?? Opc.Ua.StatusCodes.Good), ServiceKind.TranslateBrowsePaths)
        {
            // This runs after the base constructor, which has already read content?.StatusCode
            // with Good as the fallback. A null content still throws here.
            ArgumentValidator.NotNull(content, "content", false);

            this.content = content;

            OpcNodeIdCollection nodeIdCollection = new OpcNodeIdCollection();
            // Only targets with RemainingPathIndex equal to UInt32.MaxValue are kept. Per OPC UA,
            // that value marks a target reached by the whole path, while any other index marks a
            // partial match that continues elsewhere. Example: targets with indexes MaxValue, 2
            // and MaxValue give two node IDs.
            foreach (var target in this.content.Targets)
            {
                if (target.RemainingPathIndex == UInt32.MaxValue)
                {
                    nodeIdCollection.Add((OpcNodeId)target.TargetId);
                }
            }

            // Computed once. NodeIds doesn't follow later changes to the wrapped content.
            this.nodeIds = new OpcReadOnlyNodeIdCollection(nodeIdCollection);
        }

        /// <summary>
        ///     Initializes an instance of the <see cref="OpcTranslatePathResult" /> class
        ///     wrapping the given OPC UA <paramref name="result" /> and the for it
        ///     requested <paramref name="command" />.
        /// </summary>
        /// <param name="result">
        ///     An OPC UA <see cref="Opc.Ua.BrowsePathResult" /> object providing
        ///     the data this result describes.
        /// </param>
        /// <param name="command">
        ///     A <see cref="OpcTranslatePath" /> object identifying the operation result for
        ///     which this result is being described.
        /// </param>
        internal OpcTranslatePathResult(Opc.Ua.BrowsePathResult result, OpcTranslatePath command)
            : this(result)
        {
            // Checked only after this(result) has run, so the result is fully built before a null
            // command throws.
            ArgumentValidator.NotNull(command, "command", false);
            this.SetCommand(command);
        }

        /// <summary>
        ///     Gets the command of the translate operation wrapped by this result.
        /// </summary>
        public OpcTranslatePath Command => command;

        /// <summary>
        /// Gets the status with which the server answered the path.
        /// </summary>
        internal OpcStatus ResultCode => this.content.StatusCode;

        /// <summary>
        ///     Sets the <see cref="OpcTranslatePath" /> describing the command for which
        ///     this object identifies the result.
        /// </summary>
        /// <param name="command">
        ///     A <see cref="OpcTranslatePath" /> for which this object identifies the result.
        /// </param>
        internal void SetCommand(OpcTranslatePath command)
        {
            // May replace an existing command, and unlike the constructor it doesn't check for
            // null.
            this.command = command;
        }

        /// <summary>
        ///     Provides access to the value assigned to this result that represents information
        ///     about the result of the translate path operation.
        /// </summary>
        /// <returns>
        ///     The <see cref="Opc.Ua.BrowsePathResult" /> data.
        /// </returns>
        Opc.Ua.BrowsePathResult IOpcContainer<Opc.Ua.BrowsePathResult>.Content => this.content;

        /// <summary>
        ///     Provides access to the value assigned to this result that represents information
        ///     about the result of the translate path operation.
        /// </summary>
        /// <returns>
        ///     The <see cref="Opc.Ua.BrowsePathResult" /> data.
        /// </returns>
        object IOpcContainer.Content => this.content;

        /// <summary>
        ///     Gets a description for this result.
        /// </summary>
        public override OpcText Description
        {
            get
            {
                OpcText description = base.Description;

                if (IsBad && IsGood)
                {
                    if (description == null || description.IsNull)
                    {
                        description = (OpcText)"Unknown";
                    }
                    else
                    {
                        description = (OpcText)((String)description + " (Unknown)");
                    }
                }

                return description;
            }
        }

        /// <summary>
        ///     Gets the first <see cref="OpcNodeId" /> found for the translated path.
        /// </summary>
        /// <remarks>
        ///     Determines the first value that was returned by the translate path operation
        ///     (get only. see <see cref="NodeIds" />).
        /// </remarks>
        public OpcNodeId NodeId => this.NodeIds.FirstOrDefault();

        /// <summary>
        ///     Gets a collection of <see cref="OpcNodeId" /> objects identifying the
        ///     nodes found for the translated path.
        /// </summary>
        public OpcReadOnlyNodeIdCollection NodeIds => nodeIds;

        /// <summary>
        ///     Gets the path results the server sent for the translated path: one, with all its
        ///     targets (also those that match only a part of the path).
        /// </summary>
        internal PathResult[] Paths => new[] { new PathResult(this.content) };

        /// <summary>
        ///     Represents one path result of a translated path.
        /// </summary>
        internal sealed class PathResult
        {
            private readonly Opc.Ua.BrowsePathResult content;

            internal PathResult(Opc.Ua.BrowsePathResult content)
            {
                this.content = content;
            }

            /// <summary>
            ///     Gets whether the server resolved the path (its status is good).
            /// </summary>
            internal bool IsSuccess => Opc.Ua.StatusCode.IsGood(this.content.StatusCode);

            /// <summary>
            ///     Gets the targets of the path, in the order the server sent them.
            /// </summary>
            internal PathTarget[] Targets => this.content.Targets.Select(target => new PathTarget((OpcNodeId)target.TargetId)).ToArray();
        }

        /// <summary>
        ///     Represents one target of a path result.
        /// </summary>
        internal sealed class PathTarget
        {
            internal PathTarget(OpcNodeId targetId)
            {
                this.TargetId = targetId;
            }

            /// <summary>
            ///     Gets the identifier of the target node.
            /// </summary>
            internal OpcNodeId TargetId { get; }
        }
    }
}
