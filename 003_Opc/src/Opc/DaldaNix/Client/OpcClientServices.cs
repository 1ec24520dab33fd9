/*
 * Exposes the owning client under four service interfaces; each property returns the same owner
 * object typed as a different interface, so no separate service objects are created.
 */
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client;

public class OpcClientServices {

    private readonly OpcClient owner;

    internal OpcClientServices(OpcClient owner) {
        // A null owner is rejected here, so every service property below returns a non-null
        // client.
        ArgumentGuard.ThrowIfNullDeep(owner, nameof(owner), false);
        this.owner = owner;
    }


    [CLSCompliant(false)]
    public IOpcBrowseService Browse => owner;

    [CLSCompliant(false)]
    public IOpcReadNodesService ReadNodes => owner;

    [CLSCompliant(false)]
    public IOpcReadNodesHistoryService ReadNodesHistory => owner;

    [CLSCompliant(false)]
    public IOpcWriteNodesService WriteNodes => owner;

}
