/*
 * Defines a structure field with no type id that is marked as an encoding field, which OpcStruct
 * types as Bit.
 */
namespace Opc.DaldaNix
{
    public class OpcStructEncodingField : OpcStructField
    {
        public OpcStructEncodingField(string name) : base(name, null)
        {
        }

        public OpcStructEncodingField(
            string name, string description) : base(name, null, description)
        {
        }

        internal override bool IsEncodingField => true;
    }
}
