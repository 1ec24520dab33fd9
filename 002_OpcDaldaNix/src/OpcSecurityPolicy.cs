/*
 * Wraps one ServerSecurityPolicy from the OPC UA stack, which pairs a message security mode with a
 * policy URI of the form BaseUri#AlgorithmName. The public constructors either build that URI from
 * an algorithm given explicitly or derived from the mode, or take a caller's URI as it is. The
 * internal constructor wraps an existing stack object. The read-only properties derive their
 * values from the wrapped object on every read, so algorithm, level and URI follow its current
 * mode and URI string. Other code reaches the wrapped object through the IOpcContainer interfaces.
 */
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Level = {Level}, Mode = {Mode}, Uri = {Uri}")]
    public class OpcSecurityPolicy : IOpcContainer<ServerSecurityPolicy>
    {
        public static readonly System.Uri BaseUri = new System.Uri("http://opcfoundation.org/UA/SecurityPolicy");

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private readonly ServerSecurityPolicy instance;

        public OpcSecurityPolicy(OpcSecurityMode mode)
            : this(mode, OpcSecurityAlgorithm.Auto)
        { }

        public OpcSecurityPolicy(OpcSecurityMode mode, OpcSecurityAlgorithm algorithm)
            : this(new ServerSecurityPolicy())
        {
            // Auto is taken to be the enum default; it is resolved from the mode, for example
            // SignAndEncrypt becomes Basic256, giving BaseUri#Basic256.
            if (algorithm == default) {
                // Any mode other than these three leaves the algorithm unchanged, so that
                // algorithm's own enum name ends up in the URI.
                if (mode == OpcSecurityMode.None) {
                    algorithm = OpcSecurityAlgorithm.None;
                }
                else if (mode == OpcSecurityMode.Sign) {
                    algorithm = OpcSecurityAlgorithm.Basic128Rsa15;
                }
                else if (mode == OpcSecurityMode.SignAndEncrypt) {
                    algorithm = OpcSecurityAlgorithm.Basic256;
                }
            }

            // Custom has no URI of its own, so it is written as the None policy, and reading
            // Algorithm back then yields None.
            if (algorithm == OpcSecurityAlgorithm.Custom) {
                algorithm = OpcSecurityAlgorithm.None;
            }

            // The enum member name becomes the URI fragment, so Basic128Rsa15 gives BaseUri
            // followed by "#Basic128Rsa15". The Algorithm getter parses the name back from this
            // fragment.
            var algorithmName = System.Enum.GetName(typeof(OpcSecurityAlgorithm), algorithm);
            var securityPolicyUri = BaseUri.ToString() + '#' + algorithmName;

            // The cast carries the numeric value across, so OpcSecurityMode values must line up
            // with the stack's MessageSecurityMode.
            this.instance.SecurityMode      = (MessageSecurityMode)mode;
            this.instance.SecurityPolicyUri = securityPolicyUri;
        }

        public OpcSecurityPolicy(OpcSecurityMode mode, System.Uri uri)
            : this(mode, OpcSecurityAlgorithm.Auto)
        {
            ArgumentValidator.ValidateArgument(uri, nameof(uri), false);
            // The URI derived from the mode in the chained constructor is overwritten with the
            // caller's, so only the mode survives from that step.
            this.instance.SecurityPolicyUri = uri.ToString();
        }

        internal OpcSecurityPolicy(ServerSecurityPolicy instance)
        {
            ArgumentValidator.ValidateArgument(instance, nameof(instance), false);
            this.instance = instance;
        }

        public OpcSecurityAlgorithm Algorithm
        {
            get {
                var uri        = instance.SecurityPolicyUri;
                // Only the text after the last '#' is examined, so "...#Basic256" gives Basic256.
                // A URI without '#', or with a fragment that is not an exact, case-sensitive enum
                // member name, reports Custom.
                var uriIndex   = uri.LastIndexOf('#');
                if (uriIndex == -1) {
                    return OpcSecurityAlgorithm.Custom;
                }

                var algorithmName = uri.Substring(uriIndex + 1);
                if (System.Enum.IsDefined(typeof(OpcSecurityAlgorithm), algorithmName)) {
                    return (OpcSecurityAlgorithm)System.Enum.Parse(typeof(OpcSecurityAlgorithm), algorithmName);
                }
                
                return OpcSecurityAlgorithm.Custom;
            }
        }
        
        ServerSecurityPolicy IOpcContainer<ServerSecurityPolicy>.Content {
            get => instance;
        }

        object IOpcContainer.Content {
            get => instance;
        }

        public int Level
        {
            // The stack computes this from the current mode and URI on every read, so it follows
            // later changes to the wrapped policy.
            get => ServerSecurityPolicy.CalculateSecurityLevel(instance.SecurityMode, instance.SecurityPolicyUri);
        }

        public OpcSecurityMode Mode
        {
            get => (OpcSecurityMode)instance.SecurityMode;
        }

        public System.Uri Uri
        {
            get
            {
                // A string that is not a valid absolute URI yields null instead of throwing.
                System.Uri.TryCreate(instance.SecurityPolicyUri, System.UriKind.Absolute, out System.Uri uri);

                return uri;
            }
        }
    }
}
