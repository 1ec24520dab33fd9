/*
 * Keeps the client-side security options on top of the settings held by the OpcSecurity base. Each
 * option is a plain field behind a get/set property with no checks, so any value is stored as
 * given. CopySettingsTo first copies the base settings and then, only for a client target, the
 * client fields. A target of any other OpcSecurity type gets only the base settings.
 */
namespace Opc.DaldaNix.Client;

public class OpcClientSecurity : OpcSecurity {

    private bool autoUpgradeEndpointPolicy;
    private OpcSecurityPolicy endpointPolicy;
    private bool useHighLevelEndpoints;
    private bool useOnlySecureEndpoints;
    private OpcUserIdentity userIdentity;
    private bool verifyServersCertificateDomains;

    /// <summary>
    /// Passes the owning client to the base; being internal, instances can only be created inside
    /// this assembly.
    /// </summary>
    internal OpcClientSecurity(OpcClient owner) : base(owner) { }

    public bool AutoUpgradeEndpointPolicy {
        get => autoUpgradeEndpointPolicy;
        set => autoUpgradeEndpointPolicy = value;
    }

    public OpcSecurityPolicy EndpointPolicy {
        get => endpointPolicy;
        set => endpointPolicy = value;
    }

    public bool UseHighLevelEndpoint {
        get => useHighLevelEndpoints;
        set => useHighLevelEndpoints = value;
    }

    public bool UseOnlySecureEndpoints {
        get => useOnlySecureEndpoints;
        set => useOnlySecureEndpoints = value;
    }

    public OpcUserIdentity UserIdentity {
        get => userIdentity;
        set => userIdentity = value;
    }

    public bool VerifyServersCertificateDomains {
        get => verifyServersCertificateDomains;
        set => verifyServersCertificateDomains = value;
    }

    /// <summary>
    /// The base settings are copied, and when the target is client security the six
    /// client-specific values here are carried over to the target as well.
    /// </summary>
    internal override void CopySettingsTo(OpcSecurity target) {
        // Runs first, so the target gets the base settings whatever its concrete type turns out to
        // be.
        base.CopySettingsTo(target);

        // For a target that is not client security the pattern match fails and the client fields
        // are skipped without error.
        if (target is OpcClientSecurity clientTarget) {
            clientTarget.autoUpgradeEndpointPolicy = autoUpgradeEndpointPolicy;
            clientTarget.endpointPolicy = endpointPolicy;
            clientTarget.useHighLevelEndpoints = useHighLevelEndpoints;
            clientTarget.useOnlySecureEndpoints = useOnlySecureEndpoints;
            clientTarget.userIdentity = userIdentity;
            clientTarget.verifyServersCertificateDomains = verifyServersCertificateDomains;
        }
    }

}
