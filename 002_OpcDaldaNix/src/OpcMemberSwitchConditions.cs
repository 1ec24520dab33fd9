using System;


namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different member switch
    /// conditions, such as a boolean flag.
    /// </summary>
    [Flags]
    public enum OpcMemberSwitchConditions
    {
        /// <summary>
        /// Specifies a boolean flag field as switch condition.
        /// </summary>
        Bit = 0,

        /// <summary>
        /// Specifies an enumerate or an integer bit field as switch condition.
        /// </summary>
        Field = 0x1,

        /// <summary>
        /// Specifies an integer value as switch condition.
        /// </summary>
        Value = 0x2,

        /// <summary>
        /// Specifies an integer value with an operator as switch condition.
        /// </summary>
        Operator = 0x4
    }
}
