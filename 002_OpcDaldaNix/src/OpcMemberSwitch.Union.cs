namespace Opc.DaldaNix
{
    public partial class OpcMemberSwitch
    {
        /// <summary>
        /// Creates the switch of a union member: the member is present when the SwitchField of
        /// the union (OPC UA Part 6, 5.2.7) equals the value specified.
        /// </summary>
        /// <param name="value">The value of the SwitchField that selects the member.</param>
        public static OpcMemberSwitch Equals(long value)
        {
            return new OpcMemberSwitch("SwitchField", value);
        }
    }
}
