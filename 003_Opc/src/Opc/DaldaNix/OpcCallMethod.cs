namespace Opc.DaldaNix;

using Opc.Ua;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// Represents a call of a method implemented on the server side.
/// </summary>
[DebuggerDisplay("Call.Method: ObjectId = {NodeId}, MethodId = {MethodId}")]
public class OpcCallMethod : Opc.DaldaNix.Services.OpcNodeServiceCommand
{
    #region Fields

    private readonly IEnumerable<Object?> m_input;
    private readonly OpcNodeId m_methodId;
    private readonly OpcNodeId m_objectId;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcCallMethod"/> class for calling <see langword="void"/>
    /// methods implemented on the server side.
    /// </summary>
    /// <param name="objectId">
    /// The <see cref="OpcNodeId"/> that represents the parent object or class providing access to the method.
    /// </param>
    /// <param name="methodId">
    /// The <see cref="OpcNodeId"/> that represents the method to call on the server.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="objectId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="methodId"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcCallMethod(OpcNodeId objectId, OpcNodeId methodId)
        : this(objectId, methodId, Array.Empty<object>())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcCallMethod"/> class for calling methods
    /// implemented on the server side.
    /// </summary>
    /// <param name="objectId">
    /// The <see cref="OpcNodeId"/> that represents the parent object or class providing access to the method.
    /// </param>
    /// <param name="methodId">
    /// The <see cref="OpcNodeId"/> that represents the method to call on the server.
    /// </param>
    /// <param name="parameters">
    /// The <see cref="IEnumerable{T}"/> of <see cref="object"/> being the parameters to pass to the server method.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="objectId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="methodId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="parameters"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcCallMethod(OpcNodeId objectId, OpcNodeId methodId, IEnumerable<object?> parameters)
        : base(objectId!)
    {
        Guard.ThrowIfNullDeep(objectId, nameof(objectId), false);
        Guard.ThrowIfNullDeep(methodId, nameof(methodId), false);
        Guard.ThrowIfNullDeep(parameters, nameof(parameters), false);

        m_objectId = objectId;
        m_methodId = methodId;
        // The sequence is kept as given, not copied, so later changes to it show in Parameters and
        // in requests built later.
        m_input = parameters;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcCallMethod"/> class for calling methods
    /// implemented on the server side.
    /// </summary>
    /// <param name="objectId">
    /// The <see cref="OpcNodeId"/> that represents the parent object or class providing access to the method.
    /// </param>
    /// <param name="methodId">
    /// The <see cref="OpcNodeId"/> that represents the method to call on the server.
    /// </param>
    /// <param name="parameters">
    /// The <see cref="object"/> parameters to pass to the server method.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="objectId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="methodId"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcCallMethod(OpcNodeId objectId, OpcNodeId methodId, params object?[] parameters)
        : this(objectId, methodId, (IEnumerable<object?>)parameters)
    {
    }

    internal OpcCallMethod(CallMethodRequest other)
    {
        Guard.ThrowIfNullDeep(other, nameof(other), false);

        this.SetNodeId((OpcNodeId)other.ObjectId);
        // The object id is taken from the base node id so both are always the same.
        m_objectId = this.NodeId!;
        m_methodId = (OpcNodeId)other.MethodId;
        // The conversion is lazy and runs again on every enumeration of the parameters.
        m_input = other.InputArguments.Select(a => ValueConverter.FromServiceModel<object>(a.Value, a.TypeInfo, ConversionOptions.ServiceModel));
    }
    #endregion Constructors

    #region Properties

    /// <summary>
    /// The <see cref="OpcNodeId"/> of the method to call.
    /// </summary>
    public OpcNodeId MethodId => m_methodId;

    /// <summary>
    /// The <see cref="OpcNodeId"/> of the object or class to be called.
    /// </summary>
    public OpcNodeId ObjectId => m_objectId;

    /// <summary>
    /// Gets the parameters used to invoke this method.
    /// </summary>
    /// <value>
    /// An array of <see cref="object"/>. The default is empty.
    /// </value>
    public IEnumerable<object?> Parameters => m_input.ToArray();

    #endregion Properties

    #region Methods

    internal CallMethodRequest ToServiceModel(IOpcNamespaceResolver resolver)
    {
        CallMethodRequest request = new CallMethodRequest {
            ObjectId = this.ObjectId is null ? null : ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>(this.ObjectId.Resolve(resolver))?.Content,
            MethodId = this.MethodId is null ? null : ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>(this.MethodId.Resolve(resolver))?.Content,
        };

        VariantCollection input = new VariantCollection();

        // Arguments are sent in enumeration order, which must match the order of the method's
        // input arguments.
        foreach (Object? value in m_input)
        {
            Object? parameter = ValueConverter.ToServiceModel<object>(value);
            Variant variant;

            // A value that is already a Variant is passed unchanged, so it is not wrapped in a
            // second Variant.
            if (parameter is Variant parameterVariant)
            {
                variant = parameterVariant;
            }
            else
            {
                variant = new Variant(parameter);
            }

            input.Add(variant);
        }

        request.InputArguments = input;

        return request;
    }
    #endregion Methods
}
