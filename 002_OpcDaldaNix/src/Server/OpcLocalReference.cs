/*
 * Read-only view over a stack LocalReference, exposing its source, target and reference type ids
 * as OpcNodeId values and its inverse flag as a parent/child direction.
 */
using Opc.Ua.Server;

using System.Diagnostics;

namespace Opc.DaldaNix.Server
{
    [DebuggerDisplay("{SourceId} <- {ReferenceType} -> {TargetId} ({Direction})")]
    public class OpcLocalReference : IOpcContainer<LocalReference>, IOpcContainer
    {
        private readonly LocalReference _content;

        internal OpcLocalReference(LocalReference content)
        {
            ArgumentValidator.ThrowIfNull(content, nameof(content), false);

            _content = content;
        }

        LocalReference IOpcContainer<LocalReference>.Content => _content;
        object IOpcContainer.Content => _content;

        public OpcReferenceDirection Direction
        {
            // An inverse reference reads as ChildToParent, any other as ParentToChild.
            get => _content.IsInverse
                ? OpcReferenceDirection.ChildToParent
                : OpcReferenceDirection.ParentToChild;
        }

        public OpcReferenceType ReferenceType
        {
            // A type id the lookup does not know gives the default OpcReferenceType instead of
            // null.
            get => OpcReferenceTypes.GetReferenceType(this.ReferenceTypeId) ?? default;
        }

        public OpcNodeId ReferenceTypeId
        {
            get => (OpcNodeId)_content.ReferenceTypeId;
        }

        public OpcNodeId SourceId
        {
            get => (OpcNodeId)_content.SourceId;
        }

        public OpcNodeId TargetId
        {
            get => (OpcNodeId)_content.TargetId;
        }
    }
}
