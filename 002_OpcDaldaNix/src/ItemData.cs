/// <summary>
/// Three named values starting at one; zero has no member.
/// </summary>
internal enum ItemData {
    OPCHDA_UP = 1,
    OPCHDA_DOWN = 2,
    OPCHDA_INDETERMINATE = 3,
}
