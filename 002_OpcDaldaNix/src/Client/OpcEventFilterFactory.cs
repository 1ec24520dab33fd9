using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides access to a factory class for selecting specific event variables.
    /// </summary>
    public class OpcEventFilterFactory
    {
        private readonly OpcNodeId[] m_otherEventTypes = null;
        private readonly OpcClient m_client = null;


        internal OpcEventFilterFactory(
            OpcClient client, 
            IEnumerable<OpcNodeId> otherEventTypes)
        {
            ArgumentGuard.ThrowIfNull(client, StringResources.ArgumentName.client);
            // Null and empty are both rejected, so the empty branch in ConstructSelectClause
            // cannot be reached through this constructor.
            ArgumentGuard.ThrowIfNullOrEmpty(otherEventTypes, StringResources.ArgumentName.otherEventTypes);

            m_client = client;
            // Copied to an array so later changes to the caller's sequence do not affect the
            // filter.
            m_otherEventTypes = otherEventTypes.ToArray();
        }


        /// <summary>
        /// <para>Gets the client used to query the event types.</para>
        /// </summary>
        protected OpcClient Client => m_client;


        /// <summary>
        /// <para>Specifies the variables to select.</para>
        /// </summary>
        /// <param name="operands">Specifies the variables to select.</param>
        /// <returns>Reference to a <see cref="OpcEventFilter"/> object that provides means to specify the variables to return.</returns>
        public OpcEventFilter Select(params OpcSimpleAttributeOperand[] operands)
        {
            return Select((IEnumerable<OpcSimpleAttributeOperand>)operands);
        }

        /// <summary>
        /// <para>Specifies the variables to select.</para>
        /// </summary>
        /// <param name="operands">Specifies the variables to select.</param>
        /// <returns>Reference to a <see cref="OpcEventFilter"/> object that provides means to specify the variables to return.</returns>
        public OpcEventFilter Select(IEnumerable<OpcSimpleAttributeOperand> operands)
        {
            // The select clause is built by browsing type nodes on the server, so a live
            // connection is required first.
            if (Client.State != OpcClientState.Connected)
            {
                throw new InvalidOperationException(StringResources.NotConnectedToServer);
            }

            // The where clause is built before the select clause, so a failed browse does not
            // leave a half-built filter.
            var whereClause = ConstructWhereClause();
            var selectClause = ConstructSelectClause();

            // Caller operands are added after the generated ones and are not checked for
            // duplicates.
            foreach (var element in operands)
            {
                selectClause.Add(element);
            }

            return new OpcEventFilter(whereClause, selectClause);
        }

        /// <summary>
        /// <para>Specifies whether the variables that select specific event variables to return should be returned if a variable or instance either 
        /// is or is not a subtype of a specified type.</para>
        /// </summary>
        /// <param name="constraint">Specifies the filter constraint.</param>
        /// <returns>Reference to a <see cref="OpcEventFilterConstrainedFactory"/> object that provides means to specify the variables to return.</returns>
        public virtual OpcEventFilterConstrainedFactory Where(OpcContentFilter constraint)
        {
            ArgumentGuard.ThrowIfNull(constraint, StringResources.ArgumentName.constraint);

            // Passes the same event types on, so the constrained factory browses the same
            // hierarchy.
            return new OpcEventFilterConstrainedFactory(Client, m_otherEventTypes, constraint);
        }

        /// <summary>
        /// <para>Specifies whether the variables that select specific event variables to return should be returned if a variable or instance either 
        /// is or is not a subtype of a specified type.</para>
        /// </summary>
        /// <param name="constraint">Specifies the filter constraint.</param>
        /// <returns>Reference to a <see cref="OpcEventFilterConstrainedFactory"/> object that provides means to specify the variables to return.</returns>
        public OpcEventFilterConstrainedFactory Where(OpcContentFilterElement constraint)
        {
            ArgumentGuard.ThrowIfNull(constraint, StringResources.ArgumentName.constraint);

            // Wraps a single element into a filter and defers to the virtual overload, so subclass
            // overrides also apply here.
            return Where(new OpcContentFilter(new[] { constraint }));
        }


        /// <summary>
        /// <para>Constructs dynamically the select-clause of the event filter.</para>
        /// </summary>
        /// <returns>A select-clause for the event filter.</returns>
        protected virtual OpcSimpleAttributeOperandCollection ConstructSelectClause()
        {
            // Well-known node identifier must be always returned.
            var path = new OpcSimpleAttributeOperandCollection
            {
                new OpcSimpleAttributeOperand(OpcEventTypes.Condition, OpcAttribute.NodeId)
            };

            // Falls back to the base event type when no types were given.
            if (m_otherEventTypes.Length == 0)
            {
                RecursiveAddSelectedOperands(OpcEventTypes.Event, path);
            
                return path;
            }

            // Types are browsed in order, so operands of earlier types come first and later types
            // add only new paths.
            foreach (var eventType in m_otherEventTypes)
            {
                RecursiveAddSelectedOperands(eventType, path);
            }

            return path;
        }

        /// <summary>
        /// <para>Constructs dynamically the where-clause of the event filter.</para>
        /// </summary>
        /// <returns>A where-clause for the event filter.</returns>
        protected virtual OpcContentFilter ConstructWhereClause()
        {
            // By default the filter has no conditions.
            return new OpcContentFilter(Array.Empty<OpcContentFilterElement>());
        }


        // Recursively adds all child event variables.
        private void RecursiveAddSelectedOperands(
            OpcNodeId nodeId, 
            OpcSimpleAttributeOperandCollection path)
        {
            // A type that cannot be found on the server adds nothing and raises no error.
            var nodeType = Client.GetNodeType(nodeId);
            if (nodeType != null)
            {
                // A fresh map per top-level type, so a node visited under one type is visited
                // again under another.
                var added = new Dictionary<OpcNodeId, OpcNamePath>();

                RecursiveAddSelectedOperands(nodeType, path, added);
            }
        }

        // Recursively adds all child event variables.
        private void RecursiveAddSelectedOperands(
            OpcNodeTypeInfo nodeType, 
            OpcSimpleAttributeOperandCollection path,
            Dictionary<OpcNodeId, OpcNamePath> mapping)
        {
            // Base types are added first, so shared fields appear before the derived type's own
            // fields.
            var baseType = nodeType.BaseType;
            if (baseType != null)
            {
                // Select base event type first.
                RecursiveAddSelectedOperands(baseType, path, mapping);
            }

            // Starts from an empty path at the type node; children get paths relative to the
            // event.
            RecursiveAddSelectedOperands(nodeType, path, OpcNamePath.Empty, mapping);
        }

        // Recursively adds all child event variables.
        private void RecursiveAddSelectedOperands(
            IOpcNodeInfo node, 
            OpcSimpleAttributeOperandCollection path, 
            OpcNamePath basePath,
            Dictionary<OpcNodeId, OpcNamePath> mapping)
        {
            // Skip anything but objects and variables.
            var children = node.Children()
                .Select(
                    n => new { Node = n, NodeCategory = n.Category }
                )
                .Where(
                    n => n.NodeCategory == OpcNodeCategory.Object || n.NodeCategory == OpcNodeCategory.Variable
                )
                .Select(n => n.Node);

            foreach (var child in children)
            {
                // Example: base path "A" and child "B" give the path "A/B", which becomes the
                // browse path of the operand.
                var childPath = OpcNamePath.Combine(basePath, child.Name);
                
                // Skip any already added node.
                if (!ContainsReference(path, childPath))
                {
                    var attribute = OpcAttribute.Value;
                    // Only variables carry a value; objects are selected through their node
                    // identifier.
                    if (child.Category != OpcNodeCategory.Variable)
                    {
                        // Objects are selected by their node identifier.
                        attribute = OpcAttribute.NodeId;
                    }

                    var clause = new OpcSimpleAttributeOperand(
                        OpcEventTypes.Event, attribute, childPath
                    );

                    path.Add(clause);
                }

                // A node is descended into only the first time it is met, which keeps cycles and
                // shared children from recursing forever.
                if (!mapping.ContainsKey(child.Id))
                {
                    // The first path seen for a node id is kept; later paths to the same node are
                    // not explored.
                    mapping.Add(child.Id, childPath);

                    RecursiveAddSelectedOperands(child, path, childPath, mapping);
                }
            }
        }

        // Determines whether the specified path already exists in collection.
        private bool ContainsReference(OpcSimpleAttributeOperandCollection path, OpcNamePath childPath)
        {
            for (int i = 0; i < path.Count; i++)
            {
                // Linear scan; the cost grows with the number of selected operands.
                if (path[i].NodePath == childPath)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
