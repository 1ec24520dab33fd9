/*
 * An enumerable view of a node's attributes, given as a node plus a sequence of attribute
 * identifiers; the constructor taking only a node uses every identifier that
 * Attributes.GetIdentifiers returns.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Opc.Ua;
using Opc.DaldaNix.Client;

using AttributeInfo = Opc.DaldaNix.Client.OpcAttributeInfo;

internal sealed class AttributeInfoCollection
    : IEnumerable<AttributeInfo>
{
    public AttributeInfoCollection(OpcNodeInfo node)
        : this(node, Attributes.GetIdentifiers().Cast<int>())
    { }
    /// <summary>
    /// The identifiers are stored as given, not copied. A lazy sequence is evaluated again on each
    /// enumeration, and changes a caller makes to an array passed to the params overload show
    /// through.
    /// </summary>
    public AttributeInfoCollection(OpcNodeInfo node, IEnumerable<int> identifiers)
    {
        Guard.ThrowIfNullDeep(node, nameof(node), false);
        Guard.ThrowIfNullDeep(identifiers, nameof(identifiers), false);

        this.node = node;
        this.identifiers = identifiers;
    }
    public AttributeInfoCollection(OpcNodeInfo node, params int[] identifiers)
        : this(node, (IEnumerable<int>)identifiers)
    { }

    readonly IEnumerable<int> identifiers;
    readonly OpcNodeInfo node;

    public IEnumerable<int> GetIdentifiers()
    {
        return this.identifiers;
    }

    public OpcNodeInfo GetNode()
    {
        return this.node;
    }

    public IEnumerator<AttributeInfo> GetEnumerator()
    {
        // Each call builds a fresh enumerator over the same node and identifiers, so several
        // enumerations can run side by side.
        return new AttributeInfoEnumerator(this.node, this.identifiers);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }
}
