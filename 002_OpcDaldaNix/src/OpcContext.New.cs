using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public partial class OpcContext
    {
        /// <summary>
        /// Creates a context of its own with an empty namespace table, built like
        /// <see cref="Empty"/> but never shared.
        /// </summary>
        internal static OpcContext New()
        {
            var ctx = new SystemContext
            {
                EncodeableFactory = EncodeableFactory.GlobalFactory,
                NamespaceUris = new NamespaceTable(),
                ServerUris = new StringTable()
            };
            ctx.TypeTable = new TypeTable(ctx.NamespaceUris);
            ctx.PreferredLocales = new List<string>();

            return new OpcContext(ctx, null);
        }
    }
}
