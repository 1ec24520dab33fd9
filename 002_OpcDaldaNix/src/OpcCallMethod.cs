using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC UA method reference to be called in an OPC UA session.
    /// </summary>
    [DebuggerDisplay("Call.Method: ObjectId = {NodeId}, MethodId = {MethodId}")]
    public class OpcCallMethod : OpcNodeServiceCommand
    {
        private readonly IEnumerable<object> parameters;
        private readonly OpcNodeId methodId;
        private readonly OpcNodeId objectId;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCallMethod"/> class.
        /// </summary>
        /// <param name="objectId">
        /// An <see cref="OpcNodeId"/> value indicating the object where the invocation is performed.
        /// </param>
        /// <param name="methodId">
        /// An <see cref="OpcNodeId"/> value indicating the method to be invoked.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="objectId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="methodId"/> is <see langword="null"/>.
        /// </exception>
        public OpcCallMethod(OpcNodeId objectId, OpcNodeId methodId)
            : this(objectId, methodId, Array.Empty<object>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCallMethod"/> class.
        /// </summary>
        /// <param name="objectId">
        /// An <see cref="OpcNodeId"/> value indicating the object where the invocation is performed.
        /// </param>
        /// <param name="methodId">
        /// An <see cref="OpcNodeId"/> value indicating the method to be invoked.
        /// </param>
        /// <param name="parameters">
        /// An object array that contains the arguments to pass to the invoked method.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="objectId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="methodId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="parameters"/> is <see langword="null"/>.
        /// </exception>
        public OpcCallMethod(OpcNodeId objectId, OpcNodeId methodId, IEnumerable<object> parameters)
            : base(objectId)
        {
            // The base constructor receives objectId before this guard runs, so a null may be met
            // there first.
            ArgumentGuard.NotNull(objectId, ResourceStringCache.Lookup(414792287), false);
            ArgumentGuard.NotNull(methodId, ResourceStringCache.Lookup(414792270), false);
            ArgumentGuard.NotNull(parameters, ResourceStringCache.Lookup(414792313), false);

            this.objectId = objectId;
            this.methodId = methodId;
            // The sequence is kept as given, not copied; later changes to a caller's list show up
            // in Parameters and in requests.
            this.parameters = parameters;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCallMethod"/> class.
        /// </summary>
        /// <param name="objectId">
        /// An <see cref="OpcNodeId"/> value indicating the object where the invocation is performed.
        /// </param>
        /// <param name="methodId">
        /// An <see cref="OpcNodeId"/> value indicating the method to be invoked.
        /// </param>
        /// <param name="parameters">
        /// An object array that contains the arguments to pass to the invoked method.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="objectId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="methodId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="parameters"/> is <see langword="null"/>.
        /// </exception>
        public OpcCallMethod(OpcNodeId objectId, OpcNodeId methodId, params object[] parameters)
            : this(objectId, methodId, (IEnumerable<object>)parameters)
        {
        }

        /// <summary>
        /// Builds a call from a wire request, with the object node identifier also used as the
        /// command's node identifier.
        /// </summary>
        internal OpcCallMethod(Opc.Ua.CallMethodRequest request)
        {
            ArgumentGuard.NotNull(request, ResourceStringCache.Lookup(414792355), false);

            SetNodeId((OpcNodeId)request.ObjectId);

            this.objectId = NodeId;
            this.methodId = (OpcNodeId)request.MethodId;
            // This projection is lazy, so arguments are converted again each time Parameters or
            // ToCallMethodRequest enumerates it.
            this.parameters = request.InputArguments.Select(argument =>
            {
                var value = argument.Value;
                var type = argument.TypeInfo;

                return ValueConversions.AsFromTypeInfoWithOptions<object>(value, type, ServiceKind.Call);
            });
        }

        /// <summary>
        /// Gets the <see cref="OpcNodeId"/> value indicating the identifier of the method reference.
        /// </summary>
        /// <value>
        /// An <see cref="OpcNodeId"/> value indicating the identifier of the method reference.
        /// </value>
        public OpcNodeId MethodId => this.methodId;

        /// <summary>
        /// Gets the <see cref="OpcNodeId"/> value indicating the identifier of the object reference.
        /// </summary>
        /// <value>
        /// An <see cref="OpcNodeId"/> value indicating the identifier of the object reference.
        /// </value>
        public OpcNodeId ObjectId => this.objectId;

        /// <summary>
        /// Gets a collection of arguments to be passed to the method.
        /// </summary>
        /// <value>
        /// An <see cref="IEnumerable{T}"/> value containing the input arguments.
        /// </value>
        public IEnumerable<object> Parameters => this.parameters.ToArray();

        /// <summary>
        /// Converts the <see cref="OpcCallMethod"/> instance to a <see cref="Opc.Ua.CallMethodRequest"/> instance.
        /// </summary>
        /// <returns>
        /// A <see cref="Opc.Ua.CallMethodRequest"/> instance.
        /// </returns>
        internal Opc.Ua.CallMethodRequest ToCallMethodRequest(IOpcNamespaceResolver resolver)
        {
            var request = new Opc.Ua.CallMethodRequest();

            // Both identifiers are resolved against the namespace resolver so namespace references
            // become stack indices.
            request.ObjectId = ObjectId is null ? null : ContainerUnwrapper.Unwrap<IOpcContainer<Opc.Ua.NodeId>>(ObjectId.Resolve(resolver))?.Content;
            request.MethodId = MethodId is null ? null : ContainerUnwrapper.Unwrap<IOpcContainer<Opc.Ua.NodeId>>(MethodId.Resolve(resolver))?.Content;

            var arguments = new Opc.Ua.VariantCollection();

            foreach (object argument in this.parameters)
            {
                object value = ValueConversions.AsValue<object>(argument);

                // Values already converted to a variant are added as they are, so they are not
                // wrapped inside a second variant.
                if (value is Opc.Ua.Variant)
                {
                    var variant = (Opc.Ua.Variant)value;
                    arguments.Add(variant);
                }
                else
                {
                    arguments.Add(new Opc.Ua.Variant(value));
                }
            }

            request.InputArguments = arguments;

            return request;
        }
    }

    /// <summary>
    /// Represents a type-safe collection of <see cref="OpcCallMethod"/> objects.
    /// </summary>
    public class OpcCallMethodCollection : System.Collections.ObjectModel.Collection<OpcCallMethod>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCallMethodCollection"/> class.
        /// </summary>
        public OpcCallMethodCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCallMethodCollection"/> class.
        /// </summary>
        /// <param name="requests">
        /// The <see cref="Opc.Ua.CallMethodRequestCollection"/> instance used to initialize this collection.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="requests"/> is <see langword="null"/>.
        /// </exception>
        internal OpcCallMethodCollection(Opc.Ua.CallMethodRequestCollection requests)
        {
            ArgumentGuard.NotNull(requests, ResourceStringCache.Lookup(414791244), false);

            foreach (var request in requests)
            {
                Add(new OpcCallMethod(request));
            }
        }
    }
}
