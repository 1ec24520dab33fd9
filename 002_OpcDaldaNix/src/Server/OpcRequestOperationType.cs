using System;
using System.Collections.Generic;
using Opc.DaldaNix.Server;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents a service request operation type used by an <see cref="OpcNamespace"/> and
    /// can be used as a key in a <see cref="Dictionary{TKey, TValue}"/>.
    /// </summary>
    public class OpcRequestOperationType : OpcOperationType
    {
        private OpcRequestType iRequestType;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcRequestOperationType"/> class with the
        /// specified <paramref name="requestType"/>.
        /// </summary>
        /// 
        /// <param name="requestType">
        /// The service type a service operation type stands for.
        /// </param>
        /// 
        /// <seealso cref="Key"/>
        public OpcRequestOperationType(OpcRequestType requestType) {
            // Request types are compared by enum value, so two instances built with the same
            // request type give equal keys.
            iRequestType = requestType;
        }

        /// <summary>
        /// Gets the service request type as the key for the operation type,
        /// in the <see cref="OpcNamespace.Operations"/> collection.
        /// </summary>
        /// 
        /// <value>
        /// A value that represents the key an operation is stored with
        /// in the <see cref="OpcNamespace.Operations"/> collection.
        /// </value>
        public override Object Key => iRequestType;

        /// <summary>
        /// Gets the service type represented by this operation.
        /// </summary>
        /// 
        /// <value>
        /// The service type represented by this operation.
        /// </value>
        public OpcRequestType RequestType => iRequestType;
    }
}
