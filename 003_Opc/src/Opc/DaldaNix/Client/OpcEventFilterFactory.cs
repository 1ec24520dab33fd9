using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides methods for specializing an event subscription for a set of event types.
    /// </summary>
    public class OpcEventFilterFactory
    {
        /// <summary>
        /// Copied into an array at construction so later changes to the caller's sequence do not
        /// affect the filter.
        /// </summary>
        private readonly OpcNodeId[] eventTypeIds;
        private readonly OpcClient client;

        internal OpcEventFilterFactory(OpcClient client, IEnumerable<OpcNodeId> eventTypeIds)
        {
            ArgumentGuard.ThrowIfNullDeep(client, nameof(client), false);
            // Unlike the client check, this passes true as the third argument, which differs from
            // every other guard call shown.
            ArgumentGuard.ThrowIfNullDeep(eventTypeIds, nameof(eventTypeIds), true);

            this.client = client;
            // An empty list is allowed and later means only base server event attributes are
            // selected.
            this.eventTypeIds = eventTypeIds.ToArray();
        }

        /// <summary>
        /// Gets the <see cref="OpcClient"/> the factory uses to construct the event filter.
        /// </summary>
        /// <value>
        /// It the underlaying implementation used to configure the event filter.
        /// </value>
        protected OpcClient Client => this.client;

        /// <summary>
        /// Creates an event filter using the provided set of attributes to include in each event.
        /// </summary>
        /// <param name="operands">
        /// The list of event attribute references defining which attributes to includes.
        /// </param>
        /// <returns>
        /// A <see cref="OpcEventFilter"/> object that can be used to subscribe to events on an object.
        /// </returns>
        public OpcEventFilter Select(params OpcSimpleAttributeOperand[] operands)
        {
            // The cast picks the enumerable overload instead of calling this method again.
            return Select((IEnumerable<OpcSimpleAttributeOperand>)operands);
        }

        /// <summary>
        /// Creates an event filter using the provided set of attributes to include in each event.
        /// </summary>
        /// <param name="operands">
        /// The list of event attribute references defining which attributes to includes.
        /// </param>
        /// <returns>
        /// A <see cref="OpcEventFilter"/> object that can be used to subscribe to events on an object.
        /// </returns>
        public OpcEventFilter Select(IEnumerable<OpcSimpleAttributeOperand> operands)
        {
            // If client is not connected we can not pass infomation about the event source and event
            // type so the attributes constructed would only apply to OPC UA Server events as defined
            // by the unified architecture.

            if (this.Client.State != OpcClientState.Connected)
            {
                // Type metadata is read from the server while building the select clause, so the
                // check must come before any clause is constructed.
                throw new InvalidOperationException("The client specified needs to be connected to support filter construction.");
            }

            // The where clause is built before the select clause; subclasses override it to supply
            // accumulated constraints.
            var whereClause  = ConstructWhereClause();
            // The built-in select clause comes first, so operands passed by the caller are
            // appended after the NodeId and type attributes.
            var selectClause = ConstructSelectClause();

            foreach (var operand in operands)
            {
                // Caller operands are added without the path duplicate check used for type
                // attributes, so the same path can appear twice.
                selectClause.Add(operand);
            }

            // Selection always adds at least the condition NodeId operand, so the select list is
            // never empty.
            return new OpcEventFilter(whereClause, selectClause);
        }

        /// <summary>
        /// Applies one or more where clauses describing the conditions an event must meet.
        /// </summary>
        /// <param name="constraint">
        /// The where clause defining the event type and the conditions an event must meet for
        /// an event notification to be issued.
        /// </param>
        /// <returns>
        /// An <see cref="OpcEventFilterConstrainedFactory"/> object instance that can be
        /// used to further configure an event type subscription by specifying a where clause,
        /// or to <c>Select</c> which attributes to include in each notification.
        /// </returns>
        public virtual OpcEventFilterConstrainedFactory Where(OpcContentFilter constraint)
        {
            // Each call on a plain factory starts a new constrained factory; chained calls then go
            // through the constrained override.
            ArgumentGuard.ThrowIfNullDeep(constraint, nameof(constraint), false);

            // The client and event type array are shared with the new factory rather than copied
            // again.
            return new OpcEventFilterConstrainedFactory(
                this.Client,
                this.eventTypeIds,
                constraint);
        }

        /// <summary>
        /// Applies one or more where clauses describing the conditions an event must meet.
        /// </summary>
        /// <param name="constraint">
        /// The where clause defining the event type and the conditions an event must meet for
        /// an event notification to be issued.
        /// </param>
        /// <returns>
        /// An <see cref="OpcEventFilterConstrainedFactory"/> object instance that can be
        /// used to further configure an event type subscription by specifying a where clause,
        /// or to <c>Select</c> which attributes to include in each notification.
        /// </returns>
        public OpcEventFilterConstrainedFactory Where(OpcContentFilterElement constraint)
        {
            // A single element is wrapped in a one-item filter so it takes the same path as a full
            // filter.
            ArgumentGuard.ThrowIfNullDeep(constraint, nameof(constraint), false);

            // Dispatched virtually, so on a constrained factory this appends to the existing
            // clause instead of starting a new one.
            return Where(new OpcContentFilter(
                new[] { constraint }));
        }

        /// <summary>
        /// Requests a list of event attributes that should be included in the event notification. The list
        /// can be subsequently extended to include attributes from supertypes of the event type.
        /// </summary>
        /// <returns>
        /// A list of event attribute references that identify the attributes that will be included in each event notification.
        /// </returns>
        /// <remarks>
        /// Specifying no select-clause results in
        /// <see href="https://reference.opcfoundation.org/v104/Core/docs/Part4/7.17.3/#table91">OPC 10000-4 v1.04 Addendum 1 7.17.3 Table 91</see>
        /// <c>|*</c> being returned, i.e. all properties of the event's type definition instead of a select list.
        /// </remarks>
        protected virtual OpcSimpleAttributeOperandCollection ConstructSelectClause()
        {
            // Order matters here: the NodeId operand goes first, before any type attributes.
            var builder = new OpcSimpleAttributeOperandCollection();

            // We always need to select the nodeid as this is used to pass around the source of an event
            // as well as pulling its metadata from the server such as browse path etc.
            builder.Add(new OpcSimpleAttributeOperand(
                OpcEventTypes.Condition,
                OpcAttribute.NodeId));

            // With no types the base event type is used; with types each is walked separately and
            // shared paths are added only once.
            if (this.eventTypeIds.Length == 0)
            {
                // If no event types are provided we naturally want to only listen to OPC UA Server
                // events as defined by unified architecture.

                AddAttributeOperands(OpcEventTypes.Event, builder);
            }
            else
            {
                // When one or more event types are provided we naturally subscribe to all properties
                // defined by those event types.

                foreach (var eventTypeId in this.eventTypeIds)
                {
                    // Types are processed in the given order, so the first type to reach a path
                    // decides its operand.
                    AddAttributeOperands(eventTypeId, builder);
                }
            }

            return builder;
        }

        /// <summary>
        /// Requests the where clause for the constructed filter.
        /// </summary>
        /// <returns>
        /// Always returns an empty content filter.
        /// </returns>
        protected virtual OpcContentFilter ConstructWhereClause()
        {
            // A fresh empty filter each call, meaning no events are excluded by a where clause.
            return new OpcContentFilter(Array.Empty<OpcContentFilterElement>());
        }

        /// <summary>
        /// A fresh name map per type means each listed type is walked in full, while the path check
        /// still prevents duplicate operands across types.
        /// </summary>
        private void AddAttributeOperands(OpcNodeId typeId, OpcSimpleAttributeOperandCollection builder)
        {
            // A type unknown to the server yields null here and is skipped without error, adding
            // no operands.
            var typeInfo = this.Client.GetNodeType(typeId);

            if (typeInfo != null)
            {
                var nodeNames = new Dictionary<OpcNodeId, OpcNamePath>();
                AddAttributeOperands(typeInfo, builder, nodeNames);
            }
        }

        /// <summary>
        /// Supertypes are walked first, so inherited properties are added before those declared on
        /// the subtype.
        /// </summary>
        private void AddAttributeOperands(OpcNodeTypeInfo typeInfo, OpcSimpleAttributeOperandCollection builder, Dictionary<OpcNodeId, OpcNamePath> nodeNames)
        {
            /* OPC 10000-5 v1.04 3.3.5 Event type
             * 
             * All event types used within the event service are subtypes of the BaseEventType
             * (or one of its subtypes) defined in Part 5. The BaseEventType defines some mandatory
             * properties and leaves the actual selection of which properties are included (optional
             * and mandatory properties) in an event notification flexible. Doing this allows both
             * client and server vendors to submit types and instances of those types that meet their
             * specific needs. However, it also means that the Client needs to be able to determine
             * what properties it can use to filter and what properties the Server will provide if
             * notifications of the event type are requested.
             * 
             * See OPCF Specification: https://reference.opcfoundation.org/v104/Core/docs/Part5/3.3.5/
             */

            var baseType = typeInfo.BaseType;
            // The recursion ends at the root type, whose base type is null.
            if (baseType != null)
            {
                // The name map is shared across the supertype chain so a node reached through a
                // base type is not walked again from a subtype.
                AddAttributeOperands(baseType, builder, nodeNames);
            }

            // Paths start empty at each type, so a property's path is relative to the event and
            // matches whether it comes from a base type or a subtype.
            AddAttributeOperands(
                typeInfo, builder,
                OpcNamePath.Empty, nodeNames);
        }

        /// <summary>
        /// Depth-first walk that builds browse paths from the event root to each object or variable
        /// child.
        /// </summary>
        private void AddAttributeOperands(
            IOpcNodeInfo currentNode,
            OpcSimpleAttributeOperandCollection operands,
            OpcNamePath currentPath, Dictionary<OpcNodeId, OpcNamePath> nodeNames)
        {
            // Find all property children of this node that has previously not
            // been added to having an event attribute constructed for it.
            var childrenOfInterest = currentNode
                .Children()
                .Select(child => new
                {
                    Node     = child,
                    Category = child.Category
                })
                .Where(child =>
                {
                    // Methods and other node categories are left out, since only objects and
                    // variables can supply event fields.
                    return child.Category == OpcNodeCategory.Object ||
                           child.Category == OpcNodeCategory.Variable;
                })
                .Select(child => child.Node);

            foreach (IOpcNodeInfo propertyInfo in childrenOfInterest)
            {
                // For example, a child named B under a child named A produces the path A/B.
                var nodePath = OpcNamePath.Combine(currentPath, (OpcNamePath)propertyInfo.Name);

                // A path already present, from a supertype or an earlier type, is not added again,
                // so the first operand for a path wins.
                if (!ContainsOperandAtPath(operands, nodePath))
                {
                    var category = propertyInfo.Category;

                    // OPC 10000-3 v1.04 Event Selection Clause*
                    // 
                    // By default the Event Selection Clause requests the Value attribute of the
                    // item, however when the property is an object only the NodeId attribute is
                    // requested as this denotes what kind of event it is.

                    var attribute = OpcAttribute.Value;
                    // Objects select NodeId because they have no Value attribute to read.
                    if (category != OpcNodeCategory.Variable)
                    {
                        attribute = OpcAttribute.NodeId;
                    }

                    // Every operand uses the base event type as its type definition, regardless of
                    // which type declared the property.
                    operands.Add(new OpcSimpleAttributeOperand(
                        OpcEventTypes.Event,
                        attribute,
                        nodePath));
                }

                // Each node is descended into only once, which stops cycles and repeated subtrees;
                // a node reached by a second path gets an operand but its children are not walked
                // again.
                if (!nodeNames.ContainsKey(propertyInfo.Id))
                {
                    nodeNames.Add(propertyInfo.Id, nodePath);
                    
                    AddAttributeOperands(
                        propertyInfo,
                        operands,
                        nodePath, nodeNames);
                }
            }
        }
        
        /// <summary>
        /// A linear scan, so building the select clause is quadratic in the number of operands.
        /// </summary>
        private bool ContainsOperandAtPath(OpcSimpleAttributeOperandCollection operands, OpcNamePath nodePath)
        {
            for (int i = 0; i < operands.Count; i++)
            {
                if (operands[i].NodePath == nodePath)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
