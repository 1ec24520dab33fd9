/*
 * Nests two variants of the dictionary, each over a fresh `TypeDictionary`. `EmptyDictionary` adds
 * nothing except reporting itself as empty. `WrappedDictionary` mirrors another dictionary: it
 * fixes its own header fields once and rebuilds its items from the source's types in `Update`.
 * `Update` runs at construction and again on every `Serialize`.
 */
using System.Linq;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix
{
    partial class OpcUaDataTypeDictionary
    {
        private class EmptyDictionary : OpcUaDataTypeDictionary
        {
            public EmptyDictionary(OpcDataTypeSystem typeSystem)
                : base(new TypeDictionary(), typeSystem, OpcNodeId.Null, OpcName.Null)
            {
            }

            public EmptyDictionary(OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name)
                : base(new TypeDictionary(), typeSystem, nodeId, name)
            {
            }

            public override bool IsEmpty => true;
        }

        private class WrappedDictionary : OpcUaDataTypeDictionary
        {
            private WrappedDictionary(OpcNamespace sourceNamespace, OpcDataTypeDictionary source)
                : base(new TypeDictionary(), source.TypeSystem, source.NodeId, source.Name)
            {
                // `Source` must be set before the `Update` call below, because `Update` reads it.
                this.Source = source;

                // The header is fixed: little-endian byte order, no imports, and the resolved
                // source namespace as the target namespace.
                this.content.DefaultByteOrder = Opc.Ua.Schema.Binary.ByteOrder.LittleEndian;
                this.content.DefaultByteOrderSpecified = true;
                this.content.Import = new ImportDirective[0];
                this.content.TargetNamespace = sourceNamespace.Value;
                this.content.Documentation = source.Documentation;
                this.Update();
            }

            public OpcDataTypeDictionary Source { get; }

            public static WrappedDictionary Create(OpcContext context, OpcDataTypeDictionary source)
            {
                var @namespace = source.Namespace;
                if (!@namespace.IsResolved)
                {
                    // An unresolved namespace is passed through the context's resolver. If the
                    // resolver returns null, the original namespace is kept.
                    @namespace = context.GetNamespaceResolver().Resolve(@namespace) ?? @namespace;
                }
                return new WrappedDictionary(@namespace, source);
            }

            protected override void Update()
                => this.content.Items = this.Source.GetTypes()
                    .Where(type => type.IsPublished && type.HasDescription)
                    .Select(type => new { Source = type, Target = OpcUaDataTypeInfo.Wrap(this, type) })
                    .Select(item => item.Target.GetContent())
                    .ToArray();
        }
    }
}
