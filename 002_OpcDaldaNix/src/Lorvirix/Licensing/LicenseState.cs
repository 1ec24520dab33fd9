/// <summary>
/// The states a license check reports; only the usable ones let a check pass.
/// </summary>
internal sealed partial class LicenseState
{
    #region Fields

    /// <summary>
    /// Only the three fields built with true report IsUsable: Licensed, Evaluation and Accessible.
    /// All nine states declared below them pass false.
    /// </summary>
    public static readonly LicenseState Licensed = new LicenseState(nameof(Licensed), true);
    public static readonly LicenseState Evaluation = new LicenseState(nameof(Evaluation), true);
    public static readonly LicenseState Accessible = new LicenseState(nameof(Accessible), true);
    public static readonly LicenseState Denied = new LicenseState(nameof(Denied), false);
    public static readonly LicenseState Unlicensed = new LicenseState(nameof(Unlicensed), false);
    public static readonly LicenseState Locked = new LicenseState(nameof(Locked), false);
    public static readonly LicenseState Invalid = new LicenseState(nameof(Invalid), false);
    public static readonly LicenseState Expired = new LicenseState(nameof(Expired), false);
    public static readonly LicenseState Activation = new LicenseState(nameof(Activation), false);
    /// <summary>
    /// Trial is a separate state from Evaluation and, unlike it, is not usable.
    /// </summary>
    public static readonly LicenseState Trial = new LicenseState(nameof(Trial), false);
    public static readonly LicenseState CapacityExceeded = new LicenseState(nameof(CapacityExceeded), false);
    public static readonly LicenseState Overloaded = new LicenseState(nameof(Overloaded), false);

    /// <summary>
    /// Holds the nameof text given at construction. ToString returns it, so a logged state reads as
    /// its field name, such as Expired.
    /// </summary>
    private readonly string name;

    #endregion

    #region Constructors

    /// <summary>
    /// The constructor is private, so instances can be made only inside this class, and each field
    /// is created once when the type initializes. Equals is not overridden, so states compare by
    /// reference.
    /// </summary>
    private LicenseState(string name, bool isUsable)
    {
        this.name = name;
        this.IsUsable = isUsable;
    }

    #endregion

    #region Properties

    internal bool IsUsable { get; }

    #endregion

    #region Methods

    public override string ToString()
    {
        return this.name;
    }

    #endregion
}

/// <summary>
/// Flags of a license and of an encoding.
/// </summary>
[System.Flags]
internal enum LicenseFlags
{
    /// <summary>
    /// The values are separate bits, so flags combine with OR: MachineCodeInvalid |
    /// InstancesExceeded is 10, and a test such as (value &amp; RuntimeExceeded) != 0 picks one
    /// out. None is 0 and means no flag is set.
    /// </summary>
    None = 0,
    Empty = 1,
    MachineCodeInvalid = 2,
    RuntimeExceeded = 4,
    InstancesExceeded = 8
}

/// <summary>
/// The result of a license filter; zero passes.
/// </summary>
internal enum FilterResult
{
    /// <summary>
    /// Accepted shares Valid's value 0 and Rejected shares FeatureMissing's value 8, so each pair
    /// cannot be told apart at run time and ToString may print either name. The unnamed members
    /// count up from Invalid at 1, and OptionMissing follows Rejected as 9.
    /// </summary>
    Valid = 0,
    Accepted = Valid,
    Invalid,
    Expired,
    ExpiredInEvaluation,
    SupportExpired,
    MachineCodeInvalid,
    RuntimeExceeded,
    InstancesExceeded,
    FeatureMissing,
    Rejected = FeatureMissing,
    OptionMissing
}
