using System;
using System.ComponentModel;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC security policy.
    /// </summary>
    [DebuggerDisplay("Level = {Level}, Mode = {Mode}, Uri = {Uri}")]
    public class OpcSecurityPolicy : IOpcContainer<ServerSecurityPolicy>
    {
        /// <summary>
        /// Defines the base URI to address standard OPC security policies.
        /// A policy name is appended to it separated by a '#'.
        /// </summary>
        public static readonly Uri BaseUri = new Uri("http://opcfoundation.org/UA/SecurityPolicy");

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ServerSecurityPolicy _content;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSecurityPolicy" /> class.
        /// </summary>
        /// <param name="mode">
        /// The security mode of that messages are exchanged
        /// with a connected OPC server.
        /// </param>
        public OpcSecurityPolicy(OpcSecurityMode mode)
            : this(mode, OpcSecurityAlgorithm.Auto) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSecurityPolicy" /> class.
        /// </summary>
        /// <param name="mode">
        /// The security mode how messages are exchanged
        /// with a connected OPC server.
        /// </param>
        /// <param name="algorithm">
        /// The security algorithm that is used to get
        /// messages secured with to a connected server.
        /// </param>
        public OpcSecurityPolicy(OpcSecurityMode mode, OpcSecurityAlgorithm algorithm)
            : this(new ServerSecurityPolicy())
        {
            // Auto picks an algorithm from the mode; a mode outside these three leaves Auto, which
            // then ends up as the URI name.
            if (algorithm == OpcSecurityAlgorithm.Auto)
            {
                if (mode == OpcSecurityMode.None)
                    algorithm = OpcSecurityAlgorithm.None;
                else if (mode == OpcSecurityMode.Sign)
                    algorithm = OpcSecurityAlgorithm.Basic128Rsa15;
                else if (mode == OpcSecurityMode.SignAndEncrypt)
                    algorithm = OpcSecurityAlgorithm.Basic256;
            }

            // Custom has no standard name to build a URI from.
            if (algorithm == OpcSecurityAlgorithm.Custom)
            {
                // Replace the custom security algorithm
                // by the unsafe None algorithm in case
                // the custom algorithm name is unknown.
                algorithm = OpcSecurityAlgorithm.None;
            }

            var name = Enum.GetName(typeof(OpcSecurityAlgorithm), algorithm);
            var uri = BaseUri.ToString() + '#' + name;

            // The cast relies on OpcSecurityMode sharing its numeric values with
            // MessageSecurityMode.
            _content.SecurityMode = (MessageSecurityMode)mode;
            _content.SecurityPolicyUri = uri.ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSecurityPolicy" /> class.
        /// </summary>
        /// <param name="mode">The OPC security mode.</param>
        /// <param name="uri">The OPC security policy URI.</param>
        public OpcSecurityPolicy(OpcSecurityMode mode, Uri uri)
            : this(mode, OpcSecurityAlgorithm.Auto)
        {
            // The URI is checked only after the base constructor has already built a default
            // policy URI, which is then replaced.
            Guard.ThrowIfNullDeep(uri, nameof(uri), false);

            _content.SecurityPolicyUri = uri.ToString();
        }

        internal OpcSecurityPolicy(ServerSecurityPolicy content)
        {
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            _content = content;
        }

        /// <summary>
        /// Gets the standard OPC security algorithm that specific
        /// security policy addresses.
        /// </summary>
        public OpcSecurityAlgorithm Algorithm
        {
            get
            {
                var value = _content.SecurityPolicyUri;
                // Only the text after the last '#' counts; a URI without '#' is always Custom.
                var algorithmIndex = value.LastIndexOf('#');
                if (algorithmIndex == -1)
                    return OpcSecurityAlgorithm.Custom;

                var algorithmName = value.Substring(algorithmIndex + 1);
                // IsDefined on a string is case-sensitive, so "basic256" reports Custom.
                return Enum.IsDefined(typeof(OpcSecurityAlgorithm), algorithmName)
                    ? (OpcSecurityAlgorithm)Enum.Parse(typeof(OpcSecurityAlgorithm), algorithmName)
                    : OpcSecurityAlgorithm.Custom;
            }
        }
        
        ServerSecurityPolicy IOpcContainer<ServerSecurityPolicy>.Content
        {
            get { return _content; }
        }

        object IOpcContainer.Content
        {
            get { return _content; }
        }

        /// <summary>
        /// Gets the level of security applied to a connected OPC server or client.
        /// Level 0 is no security.
        /// </summary>
        public int Level
        {
            // The level comes from the stack's own ranking of mode and policy URI, so it follows
            // any non-standard URI too.
            get { return ServerSecurityPolicy.CalculateSecurityLevel(_content.SecurityMode, _content.SecurityPolicyUri); }
        }

        /// <summary>
        /// Gets the security mode how messages are exchanged with a
        /// connected OPC server and located in the security policy.
        /// </summary>
        public OpcSecurityMode Mode
        {
            get { return (OpcSecurityMode)_content.SecurityMode; }
        }

        /// <summary>
        /// Gets the OPC security policy complete URI located in the
        /// security policy.
        /// </summary>
        public Uri Uri
        {
            get
            {
                // A policy URI that is not absolute yields null instead of throwing.
                Uri.TryCreate(_content.SecurityPolicyUri, UriKind.Absolute, out Uri uri);
                return uri;
            }
        }
    }
}
