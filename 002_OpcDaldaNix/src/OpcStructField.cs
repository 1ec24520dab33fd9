/*
 * Describes one field of a structure built through OpcStruct: its name, type id and description,
 * plus fluent settings for arrays and optional fields. AsArray and AsOptional change the same
 * instance and return it, so calls can be chained inside an OpcStruct definition, and OpcStruct
 * reads the resulting properties when it creates members.
 */
namespace Opc.DaldaNix
{
    public class OpcStructField
    {
        public OpcStructField(string name, OpcNodeId fieldTypeId)
        {
            Name = name;
            FieldTypeId = fieldTypeId;
            // -1 marks a scalar field; IsArray checks for any rank above it.
            ArrayRank = -1;
        }

        public OpcStructField(
            string name,
            OpcNodeId fieldTypeId,
            string description) : this(name, fieldTypeId)
        {
            Description = description;
        }

        public int ArrayRank { get; private set; }

        public string Description { get; }

        public OpcNodeId FieldTypeId { get; }

        public bool IsArray => ArrayRank > -1;

        public bool IsOptional { get; private set; }

        public OpcMemberLength Length { get; private set; }

        public string Name { get; }

        public OpcMemberSwitch Switch { get; private set; }

        internal virtual bool IsEncodingField => false;

        /// <summary>
        /// Without a length, this declares a one-dimensional array with length 0.
        /// </summary>
        public OpcStructField AsArray() => AsArray(1, 0L);

        public OpcStructField AsArray(long length) => AsArray(1, length);

        public OpcStructField AsArray(string lengthField) => AsArray(1, lengthField);

        /// <summary>
        /// Rank must lie between 1 and 32 and length must not be negative; the length is a fixed
        /// count.
        /// </summary>
        public OpcStructField AsArray(int rank, long length)
        {
            OpcArgumentGuard.Check(rank, "Rank must be greater than 0.", 1, 32);
            OpcArgumentGuard.Check(length, "Length of array must be greater than zero.", 0L, long.MaxValue);

            ArrayRank = rank;
            Length = new OpcMemberLength(length);

            return this;
        }

        /// <summary>
        /// The length refers to another field by name instead of a fixed count.
        /// </summary>
        public OpcStructField AsArray(int rank, string lengthField)
        {
            OpcArgumentGuard.Check(rank, "Rank must be greater than 0.", 1, 32);
            OpcArgumentGuard.Check(lengthField, nameof(lengthField));

            ArrayRank = rank;
            Length = new OpcMemberLength(lengthField);

            return this;
        }

        public OpcStructField AsOptional()
        {
            IsOptional = true;

            return this;
        }

        /// <summary>
        /// Besides marking the field optional, attaches the given switch, which OpcStruct copies
        /// onto the member.
        /// </summary>
        public OpcStructField AsOptional(OpcMemberSwitch memberSwitch)
        {
            OpcArgumentGuard.Check(memberSwitch, nameof(memberSwitch), false);

            IsOptional = true;
            Switch = memberSwitch;

            return this;
        }
    }
}
