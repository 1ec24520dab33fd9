/// <summary>
/// Represents the base of the components the library manages; the lifecycle components derive from
/// it.
/// </summary>
internal abstract class ManagedComponent
{
}
