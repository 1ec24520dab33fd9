/*
 * Wraps one stack AddNodesResult and rolls the outcome of follow-up operations into its own
 * status. The status of the add itself comes from the stack result. Statuses and results appended
 * later through AddStatuses and AddResults are merged in by IsBad, IsGood, IsUncertain and
 * Description. Once a command is assigned and the server has returned the new node id,
 * GetDeferredNodes derives the nodes still to add and the attribute writes still to issue. The
 * nodes to add are the command's children and composed attribute nodes, all parented to that id.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the result of an attempt to add a new entity to a server's
    /// address space.
    /// </summary>
    public class OpcAddNodeResult : OpcResult, IOpcContainer<Opc.Ua.AddNodesResult>, IOpcContainer
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Opc.Ua.AddNodesResult container;

        /// <summary>
        /// Not readonly, because results built from a bare stack result, as
        /// OpcAddNodeResultCollection.CreateItem does, get their command attached afterwards
        /// through Assign.
        /// </summary>
        private OpcAddNode command;
        private readonly OpcNodeId nodeId;
        private readonly OpcResultReadOnlyCollection innerResults;
        private readonly OpcResultCollection results;

        /// <summary>
        /// The null-coalescing in the base call runs before the guard, so a null container reaches
        /// the guard instead of failing inside the base constructor call.
        /// </summary>
        internal OpcAddNodeResult(Opc.Ua.AddNodesResult container)
            : base(new Opc.Ua.ServiceResult(container?.StatusCode ?? Opc.Ua.StatusCodes.Good), ServiceId.AddNodes)
        {
            Guard.ThrowIfNullDeep(container, "content", false);
            this.container = container;
            // Children and composed nodes later take this id as their parent.
            this.nodeId = (OpcNodeId)this.container.AddedNodeId;
            // Any inner result exposed by the base type becomes the first entry of results, ahead
            // of entries appended later.
            var result = InnerResult;
            this.results = new OpcResultCollection();
            if (result != null)
                this.results.Add(result);
            this.innerResults = new OpcResultReadOnlyCollection(this.results);
        }

        internal OpcAddNodeResult(Opc.Ua.AddNodesResult container, OpcAddNode command)
            : this(container)
        {
            Guard.ThrowIfNullDeep(command, nameof(command), false);
            this.Assign(command);
        }

        /// <summary>
        /// Gets the node command which this add result belongs to.
        /// </summary>
        public OpcAddNode Command =>
            this.command;

        internal void Assign(OpcAddNode value) =>
            this.command = value;

        #region IOpcContainer
        Opc.Ua.AddNodesResult IOpcContainer<Opc.Ua.AddNodesResult>.Content =>
            this.container;

        object IOpcContainer.Content =>
            this.container;
        #endregion

        /// <summary>
        /// Gets the localized description of the result.
        /// </summary>
        public override OpcText Description
        {
            get
            {
                var description = base.Description;
                // This combination means the add itself succeeded but at least one inner result is
                // bad, so the text reports that failure instead of a plain success description.
                if (IsBad && base.IsGood)
                {
                    if (description == null || description.IsNull)
                    {
                        description = (OpcText)"A subordinated operation failed.";
                    }
                    else
                    {
                        description = (OpcText)((String)description + " In spite of that a subordinated operation failed.");
                    }
                }
                return description;
            }
        }

        /// <summary>
        /// Gets all results of subordinated child operations necessary 
        /// for this result.
        /// </summary>
        public OpcResultReadOnlyCollection InnerResults =>
            this.innerResults;

        /// <summary>
        /// Gets a flag that indicates whether the result of the data update is
        /// classified to be bad or not.
        /// </summary>
        public override Boolean IsBad =>
            base.IsBad || InnerResults.Any(x => x.IsBad);

        /// <summary>
        /// Gets a flag that indicates whether the result of the data update is
        /// classified to be good or not.
        /// </summary>
        public override Boolean IsGood =>
            base.IsGood && InnerResults.All(x => x.IsGood);

        /// <summary>
        /// Gets a flag that indicates whether the result of the data update is
        /// classified to be uncertain or not.
        /// </summary>
        public override Boolean IsUncertain =>
            base.IsUncertain || InnerResults.Any(x => x.IsUncertain);

        /// <summary>
        /// Gets the identifier of the node that was added to a server's address
        /// space if this operation was successful.
        /// </summary>
        public OpcNodeId NodeId =>
            this.nodeId;
        
        /// <summary>
        /// The loop treats length as an exclusive end index, not as a count. With 5 statuses, index
        /// 2 and length 4 append entries 2 and 3 only.
        /// </summary>
        internal void AddStatuses(OpcStatus[] results, Int32 index, Int32 length)
        {
            Guard.ThrowIfNullDeep(results, nameof(results), false);
            Guard.ThrowIfOutOfRange<Int32>(index, nameof(index), 0, results.Length - 1);
            Guard.ThrowIfOutOfRange<Int32>(length, nameof(length), 0, results.Length);
            for (Int32 i = index; i < length; i++)
                this.results.Add((OpcResult)results[i]);
        }

        /// <summary>
        /// Same range checks and loop bounds as AddStatuses, for items that are already OpcResult
        /// instances.
        /// </summary>
        internal void AddResults<T>(T[] results, Int32 index, Int32 length)
            where T : OpcResult
        {
            Guard.ThrowIfNullDeep(results, nameof(results), false);
            Guard.ThrowIfOutOfRange<Int32>(index, nameof(index), 0, results.Length - 1);
            Guard.ThrowIfOutOfRange<Int32>(length, nameof(length), 0, results.Length);
            for (Int32 i = index; i < length; i++)
                this.results.Add(results[i]);
        }

        /// <summary>
        /// The resolver from resolverHint is requested at most once, and only when the first
        /// attribute name must be resolved; if the command yields no attributes it is never
        /// requested. In the returned add array, children come before composed nodes.
        /// </summary>
        internal (OpcAddNode[], OpcWriteNode[]) GetDeferredNodes(Func<Func<String, OpcNodeId>> resolverHint)
        {
            Func<String, OpcNodeId> resolver = null;
            var childNodes = GetChildNodes();
            var attributeNodes = GetDeferredNodes(x =>
            {
                resolver = resolver ?? resolverHint();
                return resolver(x);
            });
            var composedNodes = attributeNodes.Item1;
            var relatedNodes = attributeNodes.Item2;
            return (childNodes.Concat(composedNodes).ToArray(), relatedNodes.ToArray());
        }

        private (OpcAddNode[], OpcWriteNode[]) GetDeferredNodes(Func<String, OpcNodeId> resolver)
        {
            var command = this.Command;
            var nodeAttributes = command?.GetNodeAttributes();
            if (nodeAttributes != null)
            {
                if (nodeAttributes.Any())
                {
                    var deferredNodes = new List<OpcAddNode>();
                    var relatedNodes = new List<OpcWriteNode>();
                    foreach (var (name, attribute, value, compose) in nodeAttributes)
                    {
                        // A name that resolves to a node means the attribute value can be written
                        // to that node directly. A null id means the node must still be created,
                        // so compose builds it under the newly added node. Entries with neither a
                        // resolved node nor a compose function are dropped.
                        var nodeId = resolver(name);
                        if (nodeId == null)
                        {
                            if (compose != null)
                                deferredNodes.Add(compose(this.NodeId));
                        }
                        else
                        {
                            relatedNodes.Add(new OpcWriteNode(nodeId, attribute, value));
                        }
                    }
                    return (deferredNodes.ToArray(), relatedNodes.ToArray());
                }
            }
            return (Array.Empty<OpcAddNode>(), Array.Empty<OpcWriteNode>());
        }

        private IEnumerable<OpcAddNode> GetChildNodes()
        {
            var command = this.Command;
            OpcAddNodeCollection children = null;
            // These checks are not exclusive: a later match replaces an earlier one.
            if (command is OpcAddInstanceNode occurrence)
                children = occurrence.Children;
            if (command is OpcAddObjectTypeNode objectType)
                children = objectType.Children;
            if (command is OpcAddVariableTypeNode variableType)
                children = variableType.Children;
            // Each child object of the command is itself reparented to the id the server returned,
            // which is why children can only be added after this result exists.
            if (children != null && children.Count > 0)
            {
                var parentNodeId = this.NodeId;
                foreach (var child in children)
                    child.SetNodeId(parentNodeId);
            }
            // Returns a new array, or an empty array when the command type has no children.
            return children?.ToArray() ?? Array.Empty<OpcAddNode>();
        }
    }
}
