/// <summary>
/// Identifies the application a host runs; the default value stands for none.
/// </summary>
internal struct ApplicationIdentifier {
}
