using System;


namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different origins and access
    /// modifiers supported when resolving the members of a service type.
    /// </summary>
    [Flags]
    public enum OpcMemberOrigins
    {
        /// <summary>
        /// The members are retrieved from fields.
        /// </summary>
        Field = 1,

        /// <summary>
        /// The members are retrieved from properties.
        /// </summary>
        Property = 2,

        /// <summary>
        /// The members are retrieved from explicitly annotated methods.
        /// </summary>
        Explicit = 4,

        /// <summary>
        /// The members are retrieved from public fields and properties.
        /// </summary>
        Public = 8,

        /// <summary>
        /// The members are retrieved from internal fields and properties.
        /// </summary>
        Internal = 16,

        /// <summary>
        /// The members are retrieved from protected fields and properties.
        /// </summary>
        Protected = 32,

        /// <summary>
        /// The members are retrieved from private fields and properties.
        /// </summary>
        Private = 64,

        /// <summary>
        /// The members are retrieved from non-public fields and properties.
        /// </summary>
        NonPublic = Internal | Protected | Private,

        /// <summary>
        /// The members are retrieved from methods.
        /// </summary>
        Method = 128,

        /// <summary>
        /// The members are retrieved from the default origins, such as public
        /// fields and properties.
        /// </summary>
        Default = Field | Property | Public,
    }
}
