namespace Opc.DaldaNix
{
    using Opc.Ua;
    using System;

    /// <summary>
    ///   Defines extension methods for <see cref="EndpointDescription"/>.
    /// </summary>
    public static class EndpointDescriptionExtensions
    {
        #region Methods

        /// <summary>
        ///   Gets the address of the specified endpoint description.
        /// </summary>
        /// <param name="endpoint">
        ///   The endpoint description for which to get the address.
        /// </param>
        /// <returns>
        ///   An <see cref="Uri"/> that represents the address where
        ///   the endpoint resides.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///   <para><paramref name="endpoint"/> is <see langword="null"/>.</para>
        /// </exception>
        public static Uri GetAddress(this EndpointDescription endpoint)
        {
            if (endpoint == null)
                throw new ArgumentNullException(nameof(endpoint));

            // A null, relative or malformed URL yields null rather than an exception.
            if (Uri.TryCreate(endpoint.EndpointUrl, UriKind.Absolute, out var address))
                return address;

            return default;
        }

        /// <summary>
        ///   Sets the address of the specified endpoint description.
        /// </summary>
        /// <param name="endpoint">
        ///   The endpoint description for which to set the address.
        /// </param>
        /// <param name="address">
        ///   An <see cref="Uri"/> that represents the new address where
        ///   the endpoint resides.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <para><paramref name="endpoint"/> is <see langword="null"/>.</para>
        /// </exception>
        public static void SetAddress(this EndpointDescription endpoint, Uri address)
        {
            if (endpoint == null)
                throw new ArgumentNullException(nameof(endpoint));

            // A null address sets the URL to null.
            endpoint.EndpointUrl = address?.ToString();
        }

        /// <summary>
        ///   Gets the endpoint policy of the specified endpoint description.
        /// </summary>
        /// <param name="endpoint">
        ///   The endpoint description for which to get the endpoint policy.
        /// </param>
        /// <returns>
        ///   A <see cref="OpcSecurityPolicy"/> that represents the endpoint
        ///   security mode and the algorithms being used.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///   <para><paramref name="endpoint"/> is <see langword="null"/>.</para>
        /// </exception>
        public static OpcSecurityPolicy GetEndpointPolicy(this EndpointDescription endpoint)
        {
            if (endpoint == null)
                throw new ArgumentNullException(nameof(endpoint));

            // The mode is taken as is, even when the policy URI is not recognized.
            var mode = endpoint.SecurityMode;
            var algorithm = OpcSecurityAlgorithm.None;

            // URIs are compared exactly and case-sensitively. Any unlisted URI, including the None
            // policy, leaves the algorithm at None.
            if (endpoint.SecurityPolicyUri == "http://opcfoundation.org/UA/SecurityPolicy#Basic128Rsa15")
            {
                algorithm = OpcSecurityAlgorithm.Basic128Rsa15;
            }
            else if (endpoint.SecurityPolicyUri == "http://opcfoundation.org/UA/SecurityPolicy#Basic256")
            {
                algorithm = OpcSecurityAlgorithm.Basic256;
            }
            else if (endpoint.SecurityPolicyUri == "http://opcfoundation.org/UA/SecurityPolicy#Basic256Sha256")
            {
                algorithm = OpcSecurityAlgorithm.Basic256Sha256;
            }
            else if (endpoint.SecurityPolicyUri == "http://opcfoundation.org/UA/SecurityPolicy#Aes128_Sha256_RsaOaep")
            {
                algorithm = OpcSecurityAlgorithm.Aes128_Sha256_RsaOaep;
            }
            else if (endpoint.SecurityPolicyUri == "http://opcfoundation.org/UA/SecurityPolicy#Aes256_Sha256_RsaPss")
            {
                algorithm = OpcSecurityAlgorithm.Aes256_Sha256_RsaPss;
            }

            // The cast keeps the numeric value, so OpcSecurityMode members must share the numbers
            // of MessageSecurityMode.
            return new OpcSecurityPolicy((OpcSecurityMode)mode, algorithm);
        }

        /// <summary>
        ///   Sets the endpoint policy of the specified endpoint description.
        /// </summary>
        /// <param name="endpoint">
        ///   The endpoint description for which to set the endpoint policy.
        /// </param>
        /// <param name="endpointPolicy">
        ///   A <see cref="OpcSecurityPolicy"/> that represents the new
        ///   endpoint security mode and the algorithms being used.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <para><paramref name="endpoint"/> is <see langword="null"/>, or</para>
        ///   <para><paramref name="endpointPolicy"/> is <see langword="null"/>.</para>
        /// </exception>
        public static void SetEndpointPolicy(this EndpointDescription endpoint, OpcSecurityPolicy endpointPolicy)
        {
            if (endpoint == null)
                throw new ArgumentNullException(nameof(endpoint));
            if (endpointPolicy == null)
                throw new ArgumentNullException(nameof(endpointPolicy));

            // Same numeric cast in the other direction. endpointPolicy.Uri must not be null, or
            // ToString throws.
            endpoint.SecurityMode = (MessageSecurityMode)endpointPolicy.Mode;
            endpoint.SecurityPolicyUri = endpointPolicy.Uri.ToString();
        }

        #endregion
    }
}
