using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Opc.DaldaNix
{
    public abstract partial class OpcDataTypeInfo
    {
        #region Methods

        /// <summary>
        /// Creates the info of a type that has no definition of its own: it stands for its
        /// supertype, under its own id and names.
        /// </summary>
        internal static OpcDataTypeInfo CreateAlias(OpcNodeId supertypeId, OpcDataTypeDictionary typeDictionary, OpcNodeId typeId, OpcName name, IEnumerable<OpcEncoding> encodings, XmlQualifiedName xmlName)
        {
            return new AliasTypeInfo(supertypeId, typeDictionary, typeId, name, encodings, xmlName);
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// A type without a definition; its base type is looked up by the supertype id in the
        /// dictionary's type system.
        /// </summary>
        private sealed class AliasTypeInfo : OpcDataTypeInfo
        {
            private readonly OpcNodeId supertypeId;
            private readonly OpcEncoding[] encodings;

            public AliasTypeInfo(OpcNodeId supertypeId, OpcDataTypeDictionary typeDictionary, OpcNodeId typeId, OpcName name, IEnumerable<OpcEncoding> encodings, XmlQualifiedName xmlName)
                : base(typeDictionary, typeId, name)
            {
                this.supertypeId = supertypeId;
                this.encodings = encodings?.ToArray() ?? Array.Empty<OpcEncoding>();
                this.XmlName = xmlName;
            }

            public override OpcDataTypeInfo BaseType => this.TypeDictionary?.TypeSystem?.GetType(this.supertypeId);

            public override OpcEncoding[] Encodings => this.encodings;
        }

        #endregion
    }
}
