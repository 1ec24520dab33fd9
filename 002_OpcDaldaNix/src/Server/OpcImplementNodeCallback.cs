namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents a callback delegate, which is invoked when a new instance
    /// of an <see cref="IOpcNode"/> derived node is initialized.
    /// </summary>
    /// <param name="context">
    /// An <see cref="OpcContext"/> instance, which holds information about
    /// the current operation request and provides access to the <see cref="OpcServer"/>
    /// instance.
    /// </param>
    /// <param name="node">
    /// An <see cref="IOpcNode"/> instance being implemented.
    /// </param>
    public delegate void OpcImplementNodeCallback(
        OpcContext context, IOpcNode node);
}
