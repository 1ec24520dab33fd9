namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the policies that apply to adding conditions to the condition refresh.
    /// </summary>
    public enum OpcConditionRetainPolicy
        : int
    {
        /// <summary>
        /// The conditions are not automatically added to the condition refresh.
        /// </summary>
        Manual = 0,

        /// <summary>
        /// Only enabled conditions are added to the condition refresh.
        /// </summary>
        EnabledOnly = 1,

        /// <summary>
        /// Only active conditions are added to the condition refresh.
        /// </summary>
        ActiveOnly = 2,

        /// <summary>
        /// Active or unacknowledged conditions are added to the condition refresh.
        /// </summary>
        ActiveOrUnacknowledged = 3,

        /// <summary>
        /// Active or unconfirmed conditions are added to the condition refresh.
        /// </summary>
        ActiveOrUnconfirmed = 4
    }
}
