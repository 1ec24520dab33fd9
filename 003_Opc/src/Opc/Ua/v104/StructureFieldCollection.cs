using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Opc.Ua.v104
{
    [GeneratedCode("Opc.Ua.ModelCompiler", "1.0.0.0")]
    [CollectionDataContract(Name = "ListOfStructureField", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "StructureField")]
    public class StructureFieldCollection
        : List<StructureField>
    {
        public StructureFieldCollection()
        {
        }

        public StructureFieldCollection(Int32 capacity)
            : base(capacity)
        {
        }

        public StructureFieldCollection(IEnumerable<StructureField> collection)
            : base(collection)
        {
        }

        public static implicit operator StructureFieldCollection(StructureField[] values)
        {
            if (values != null)
                return new StructureFieldCollection(values);

            return new StructureFieldCollection();
        }

        public static explicit operator StructureField[](StructureFieldCollection values)
        {
            if (values != null)
                return values.ToArray();

            return null;
        }

        public new Object MemberwiseClone()
        {
            var clone = new StructureFieldCollection(this.Count);

            for (Int32 index = 0; index < this.Count; index++)
                clone.Add((StructureField)Utils.Clone(this[index]));

            return clone;
        }
    }
}
