/*
 * Wraps a foundation-library node ID factory so it can serve as an OpcNodeIdFactory. Only the
 * overload that receives node info asks the wrapped factory for an ID; the other two return
 * OpcNodeId.Null.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal class OpcFoundationNodeIdFactory : OpcNodeIdFactory, IOpcContainer<Opc.Ua.INodeIdFactory>
    {
        private readonly Opc.Ua.INodeIdFactory content;

        public OpcFoundationNodeIdFactory(Opc.Ua.INodeIdFactory content)
        {
            content.AssertNotNull(nameof(content));
            this.content = content;
        }

        Opc.Ua.INodeIdFactory IOpcContainer<Opc.Ua.INodeIdFactory>.Content
            => content;

        object IOpcContainer.Content
            => content;

        public override OpcNodeId Create(OpcContext context)
            => OpcNodeId.Null;

        public override OpcNodeId Create(OpcContext context, OpcNamespace nodeNamespace)
            => OpcNodeId.Null;

        public override OpcNodeId Create(OpcContext context, OpcNamespace nodeNamespace, IOpcNodeInfo node)
        {
            // The foundation node is taken from an OpcNode or an OpcNodeLight; any other node
            // info, including null, has no content and gets OpcNodeId.Null.
            var nodeContent = (node as OpcNode)?.GetContent() ?? (node as OpcNodeLight)?.GetContent();
            if (nodeContent == null) {
                return OpcNodeId.Null;
            }

            // The OpcContext is unwrapped to its foundation context so the wrapped factory sees
            // only foundation-library types.
            return (OpcNodeId)content.New(context.GetContent(), nodeContent);
        }
    }
}
