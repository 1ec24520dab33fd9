using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

/// <summary>
/// Reads lazily: the server is queried on the first MoveNext, not at construction.
/// </summary>
internal sealed class AttributeInfoEnumerator : IEnumerator<OpcAttributeInfo>
{
    private List<OpcAttributeInfo> _infos;
    private Int32 _position;

    private readonly OpcNodeInfo _node;
    private readonly IEnumerable<Int32> _identifiers;

    public AttributeInfoEnumerator(OpcNodeInfo node, IEnumerable<Int32> identifiers)
    {
        Guard.ThrowIfNullDeep(node, nameof(node), false);
        Guard.ThrowIfNullDeep(identifiers, nameof(identifiers), false);

        _node = node;
        _identifiers = identifiers;

        _position = -1;
        // Starts from the node's attribute cache, which EnumerateInfos fills in place when it is
        // still empty.
        _infos = node.EnsureAttributes();
    }

    public OpcAttributeInfo Current
    {
        get
        {
            try
            {
                // Before the first MoveNext or after the end, the index is out of range and
                // surfaces as InvalidOperationException.
                return _infos[_position];
            }
            catch (ArgumentOutOfRangeException)
            {
                throw new InvalidOperationException();
            }
        }
    }

    Object IEnumerator.Current
    {
        get
        {
            return Current;
        }
    }

    public OpcNodeInfo Node()
    {
        return _node;
    }

    public IEnumerable<Int32> Identifiers()
    {
        return _identifiers;
    }

    public void Dispose()
    {
        DisposeCore(true);

        GC.SuppressFinalize(this);
    }

    public Boolean MoveNext()
    {
        // Position -1 means not started; the server is read only while the list is empty, so a
        // second enumeration does not append the attributes again. Reset clears the list.
        if (_position == -1 && _infos.Count == 0)
        {
            EnumerateInfos();
        }

        _position++;
        return _position < _infos.Count;
    }

    public void Reset()
    {
        _position = -1;

        // Reset clears the list so the next read does not duplicate entries.
        _infos.Clear();
    }

    protected void DisposeCore(Boolean disposing)
    {
        // Do nothing at this time...
    }

    private void EnumerateInfos()
    {
        var nodeId = Node().NodeId;

        // Prepare the nodes to read...
        var readNodes = new OpcReadNodeCollection();
        // Only the supplied identifiers are requested.
        foreach (var identifier in _identifiers)
        {
            readNodes.Add(new OpcReadNode(nodeId, (OpcAttribute)identifier));
        }
        {
            // Read the nodes...
            var results = Node().Context.Client.ReadNodes(readNodes).ToArray();

            for (var position = 0; position < results.Length; position++)
            {
                var result = results[position];

                // Attributes the node does not support are skipped; other bad statuses are still
                // recorded.
                if (result.Status.IsBad &&
                    result.Status.Code == OpcStatusCode.BadAttributeInvalid)
                {
                    continue;
                }

                // Obtain the identifier matching with the current iteration of 'readNodes'...
                var readNode = readNodes[position];
                var identifier = (Int32)readNode.Attribute;

                // Create the attribute info...
                _infos.Add(new OpcAttributeInfo(identifier, result));
            }
        }
    }
}
