using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC UA node within the OPC UA address space that can be browsed for references.
    /// </summary>
    [DebuggerDisplay("Browse.Node: {NodeId}")]
    public class OpcBrowseNode : OpcNodeServiceCommand
    {
        private OpcAttributes attributes;
        private OpcNodeCategory category;
        private OpcBrowseNodeDegree degree;
        private OpcBrowseOptions options;

        private readonly OpcReadOnlyReferenceTypeCollection referenceTypes;
        private readonly OpcReadOnlyNodeIdCollection referenceTypeIds;

        private readonly OpcViewDescription view;

        private OpcBrowseDirection browseDirection;
        private bool isSubtypeIncluded = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        public OpcBrowseNode(OpcNodeId nodeId)
            : this(nodeId, new[] { OpcReferenceType.HierarchicalReferences })
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="degree">
        /// An <see cref="OpcBrowseNodeDegree"/> value indicating the search degree to browse.
        /// </param>
        public OpcBrowseNode(OpcNodeId nodeId, OpcBrowseNodeDegree degree)
            : this(nodeId, degree, new[] { OpcReferenceType.HierarchicalReferences })
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="referenceTypes">
        /// A series of <see cref="OpcReferenceType"/> values to include for browsing.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="referenceTypes"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcNodeId nodeId, IEnumerable<OpcReferenceType> referenceTypes)
            : this(OpcViewDescription.Default, nodeId, referenceTypes)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="referenceTypeIds">
        /// A series of <see cref="OpcNodeId"/> values to include for browsing.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="referenceTypeIds"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcNodeId nodeId, IEnumerable<OpcNodeId> referenceTypeIds)
            : this(OpcViewDescription.Default, nodeId, referenceTypeIds)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="degree">
        /// An <see cref="OpcBrowseNodeDegree"/> value indicating the search degree to browse.
        /// </param>
        /// <param name="referenceTypes">
        /// A series of <see cref="OpcReferenceType"/> values to include for browsing.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="referenceTypes"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcNodeId nodeId, OpcBrowseNodeDegree degree, IEnumerable<OpcReferenceType> referenceTypes)
            : this(OpcViewDescription.Default, nodeId, degree, referenceTypes)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="degree">
        /// An <see cref="OpcBrowseNodeDegree"/> value indicating the search degree to browse.
        /// </param>
        /// <param name="referenceTypeIds">
        /// A series of <see cref="OpcNodeId"/> values to include for browsing.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="referenceTypeIds"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcNodeId nodeId, OpcBrowseNodeDegree degree, IEnumerable<OpcNodeId> referenceTypeIds)
            : this(OpcViewDescription.Default, nodeId, degree, referenceTypeIds)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="referenceTypes">
        /// A series of <see cref="OpcReferenceType"/> values to include for browsing.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="referenceTypes"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcNodeId nodeId, params OpcReferenceType[] referenceTypes)
            : this(nodeId, (IEnumerable<OpcReferenceType>)referenceTypes)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="referenceTypeIds">
        /// A series of <see cref="OpcNodeId"/> values to include for browsing.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="referenceTypeIds"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcNodeId nodeId, params OpcNodeId[] referenceTypeIds)
            : this(nodeId, (IEnumerable<OpcNodeId>)referenceTypeIds)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="degree">
        /// An <see cref="OpcBrowseNodeDegree"/> value indicating the search degree to browse.
        /// </param>
        /// <param name="referenceTypes">
        /// A series of <see cref="OpcReferenceType"/> values to include for browsing.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="referenceTypes"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcNodeId nodeId, OpcBrowseNodeDegree degree, params OpcReferenceType[] referenceTypes)
            : this(nodeId, degree, (IEnumerable<OpcReferenceType>)referenceTypes)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="degree">
        /// An <see cref="OpcBrowseNodeDegree"/> value indicating the search degree to browse.
        /// </param>
        /// <param name="referenceTypeIds">
        /// A series of <see cref="OpcNodeId"/> values to include for browsing.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="referenceTypeIds"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcNodeId nodeId, OpcBrowseNodeDegree degree, params OpcNodeId[] referenceTypeIds)
            : this(nodeId, degree, (IEnumerable<OpcNodeId>)referenceTypeIds)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="view">
        /// The <see cref="OpcViewDescription"/> instance that represents the view of the node or its non-hierarchical references.
        /// </param>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="view"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId)
            : this(view, nodeId, new[] { OpcReferenceType.HierarchicalReferences })
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="view">
        /// The <see cref="OpcViewDescription"/> instance that represents the view of the node or its non-hierarchical references.
        /// </param>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="degree">
        /// An <see cref="OpcBrowseNodeDegree"/> value indicating the search degree to browse.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="view"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, OpcBrowseNodeDegree degree)
            : this(view, nodeId, degree, new[] { OpcReferenceType.HierarchicalReferences })
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="view">
        /// The <see cref="OpcViewDescription"/> instance that represents the view of the node or its non-hierarchical references.
        /// </param>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="referenceTypes">
        /// A series of <see cref="OpcReferenceType"/> values to include for browsing.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="view"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="referenceTypes"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, IEnumerable<OpcReferenceType> referenceTypes)
            : base(nodeId)
        {
            // Unlike the node identifier overload, this guard passes false as its last flag, so
            // the two overloads may not treat their series the same way.
            ArgumentGuard.NotNull(view, ResourceStringCache.Lookup(414792344), false);
            ArgumentGuard.NotNull(referenceTypes, ResourceStringCache.Lookup(414792343), false);

            this.view = view;

            // An empty series falls back to hierarchical references, so ReferenceTypeIds is never
            // empty after construction and ToBrowseDescription can take its first entry.
            if (!referenceTypes.Any())
            {
                referenceTypes = new[] { OpcReferenceType.HierarchicalReferences };
            }

            this.referenceTypes = new OpcReadOnlyReferenceTypeCollection(referenceTypes);

            // Reference types without a known node identifier are dropped, so ReferenceTypeIds may
            // hold fewer entries than ReferenceTypes.
            var referenceTypeIds = referenceTypes
                .Select(referenceType => new { ReferenceType = referenceType, NodeId = OpcReferenceTypes.GetNodeId(referenceType) })
                .Where(reference => !OpcNodeId.IsNullOrEmpty(reference.NodeId))
                .Select(reference => reference.NodeId);

            this.referenceTypeIds = new OpcReadOnlyNodeIdCollection(referenceTypeIds);

            // Every public constructor ends here or in the sibling below, which is what makes
            // IncludeAll the documented default for Options.
            Options = OpcBrowseOptions.IncludeAll;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="view">
        /// The <see cref="OpcViewDescription"/> instance that represents the view of the node or its non-hierarchical references.
        /// </param>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="referenceTypeIds">
        /// A series of <see cref="OpcNodeId"/> values to include for browsing.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="view"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="referenceTypeIds"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, IEnumerable<OpcNodeId> referenceTypeIds)
            : base(nodeId)
        {
            ArgumentGuard.NotNull(view, ResourceStringCache.Lookup(414792344), false);
            // This guard passes true as its last flag, unlike the guard on the reference type
            // series in the sibling constructor.
            ArgumentGuard.NotNull(referenceTypeIds, ResourceStringCache.Lookup(414792376), true);

            this.view = view;

            // An empty series falls back to the hierarchical references identifier, mirroring the
            // sibling constructor so the first identifier always exists.
            if (!referenceTypeIds.Any())
            {
                referenceTypeIds = new[] { OpcReferenceTypes.HierarchicalReferences };
            }

            this.referenceTypeIds = new OpcReadOnlyNodeIdCollection(referenceTypeIds);

            // Identifiers with no matching reference type are skipped, so ReferenceTypes can be
            // shorter than ReferenceTypeIds or even empty.
            var referenceTypes = referenceTypeIds
                .Select(referenceTypeId => new { ReferenceTypeId = referenceTypeId, ReferenceType = OpcReferenceTypes.GetReferenceType(referenceTypeId) })
                .Where(reference => reference.ReferenceType.HasValue)
                .Select(reference => reference.ReferenceType.Value);

            this.referenceTypes = new OpcReadOnlyReferenceTypeCollection(referenceTypes);

            Options = OpcBrowseOptions.IncludeAll;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="view">
        /// The <see cref="OpcViewDescription"/> instance that represents the view of the node or its non-hierarchical references.
        /// </param>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="degree">
        /// An <see cref="OpcBrowseNodeDegree"/> value indicating the search degree to browse.
        /// </param>
        /// <param name="referenceTypes">
        /// A series of <see cref="OpcReferenceType"/> values to include for browsing.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="view"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="referenceTypes"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, OpcBrowseNodeDegree degree, IEnumerable<OpcReferenceType> referenceTypes)
            : this(view, nodeId, referenceTypes)
        {
            // The degree is set only after the chained constructor has filled the view and both
            // reference collections.
            Degree = degree;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="view">
        /// The <see cref="OpcViewDescription"/> instance that represents the view of the node or its non-hierarchical references.
        /// </param>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="degree">
        /// An <see cref="OpcBrowseNodeDegree"/> value indicating the search degree to browse.
        /// </param>
        /// <param name="referenceTypeIds">
        /// A series of <see cref="OpcNodeId"/> values to include for browsing.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="view"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="referenceTypeIds"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, OpcBrowseNodeDegree degree, IEnumerable<OpcNodeId> referenceTypeIds)
            : this(view, nodeId, referenceTypeIds)
        {
            Degree = degree;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="view">
        /// The <see cref="OpcViewDescription"/> instance that represents the view of the node or its non-hierarchical references.
        /// </param>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="referenceTypes">
        /// A series of <see cref="OpcReferenceType"/> values to include for browsing.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="view"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="referenceTypes"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, params OpcReferenceType[] referenceTypes)
            : this(view, nodeId, (IEnumerable<OpcReferenceType>)referenceTypes)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="view">
        /// The <see cref="OpcViewDescription"/> instance that represents the view of the node or its non-hierarchical references.
        /// </param>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="degree">
        /// An <see cref="OpcBrowseNodeDegree"/> value indicating the search degree to browse.
        /// </param>
        /// <param name="referenceTypes">
        /// A series of <see cref="OpcReferenceType"/> values to include for browsing.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="view"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="referenceTypes"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, OpcBrowseNodeDegree degree, params OpcReferenceType[] referenceTypes)
            : this(view, nodeId, degree, (IEnumerable<OpcReferenceType>)referenceTypes)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
        /// </summary>
        /// <param name="view">
        /// The <see cref="OpcViewDescription"/> instance that represents the view of the node or its non-hierarchical references.
        /// </param>
        /// <param name="nodeId">
        /// The <see cref="OpcNodeId"/> instance that represents the OPC UA node identifier.
        /// </param>
        /// <param name="degree">
        /// An <see cref="OpcBrowseNodeDegree"/> value indicating the search degree to browse.
        /// </param>
        /// <param name="referenceTypeIds">
        /// A series of <see cref="OpcNodeId"/> values to include for browsing.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="view"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="nodeId"/> is <see langword="null"/>.
        /// -or-
        /// <paramref name="referenceTypeIds"/> is <see langword="null"/>.
        /// </exception>
        public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, OpcBrowseNodeDegree degree, params OpcNodeId[] referenceTypeIds)
            : this(view, nodeId, degree, (IEnumerable<OpcNodeId>)referenceTypeIds)
        {
        }

        /// <summary>
        /// Builds a node from a wire description; this path skips the base constructor taking a
        /// node identifier, so SetNodeId supplies it instead.
        /// </summary>
        internal OpcBrowseNode(Opc.Ua.BrowseDescription description)
        {
            ArgumentGuard.NotNull(description, ResourceStringCache.Lookup(414792355), false);

            SetNodeId((OpcNodeId)description.NodeId);

            // Category and Options are cast straight from the wire masks, so any bits the enums do
            // not name are kept unchanged.
            Category = (OpcNodeCategory)description.NodeClassMask;
            Options = (OpcBrowseOptions)description.ResultMask;

            // A description carries exactly one reference type, so both collections hold at most
            // one entry here.
            var referenceTypeId = new OpcNodeId(description.ReferenceTypeId);
            var referenceTypeIds = new[] { referenceTypeId };

            this.referenceTypeIds = new OpcReadOnlyNodeIdCollection(referenceTypeIds);

            var referenceType = OpcReferenceTypes.GetReferenceType(referenceTypeId);

            if (referenceType.HasValue)
            {
                var referenceTypes = new[] { referenceType.Value };
                this.referenceTypes = new OpcReadOnlyReferenceTypeCollection(referenceTypes);
            }
            else
            {
                // An unknown reference type leaves ReferenceTypes empty while ReferenceTypeIds
                // still holds the identifier.
                this.referenceTypes = new OpcReadOnlyReferenceTypeCollection(Array.Empty<OpcReferenceType>());
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="OpcAttributes"/> value indicating the attributes of the node to browse.
        /// </summary>
        /// <value>
        /// An <see cref="OpcAttributes"/> value indicating the attributes of the node to browse.
        /// </value>
        public OpcAttributes Attributes
        {
            get => this.attributes;
            set => this.attributes = value;
        }

        /// <summary>
        /// Gets or sets the <see cref="OpcNodeCategory"/> value indicating the category of the node to browse.
        /// </summary>
        /// <value>
        /// An <see cref="OpcNodeCategory"/> value indicating the category of the node to browse.
        /// </value>
        public OpcNodeCategory Category
        {
            get => this.category;
            set => this.category = value;
        }

        /// <summary>
        /// Gets or sets the <see cref="OpcBrowseNodeDegree"/> value indicating the search degree to browse.
        /// </summary>
        /// <value>
        /// An <see cref="OpcBrowseNodeDegree"/> value indicating the search degree to browse.
        /// </value>
        public OpcBrowseNodeDegree Degree
        {
            get => this.degree;
            set => this.degree = value;
        }

        /// <summary>
        /// Gets or sets the <see cref="OpcBrowseOptions"/> value indicating the options associated with browsing.
        /// </summary>
        /// <value>
        /// An <see cref="OpcBrowseOptions"/> value indicating the options associated with browsing.
        /// The default is <see cref="OpcBrowseOptions.IncludeAll"/>.
        /// </value>
        public OpcBrowseOptions Options
        {
            get => this.options;
            set => this.options = value;
        }

        /// <summary>
        /// Gets the <see cref="OpcReadOnlyReferenceTypeCollection"/> value indicating the collection
        /// of target types to browse for references.
        /// </summary>
        /// <value>
        /// A read-only <see cref="OpcReadOnlyReferenceTypeCollection"/> value.
        /// </value>
        public OpcReadOnlyReferenceTypeCollection ReferenceTypes => this.referenceTypes;

        /// <summary>
        /// Gets the <see cref="OpcReadOnlyNodeIdCollection"/> value indicating the collection
        /// of target types to browse for references.
        /// </summary>
        /// <value>
        /// A read-only <see cref="OpcReadOnlyNodeIdCollection"/> value.
        /// </value>
        public OpcReadOnlyNodeIdCollection ReferenceTypeIds => this.referenceTypeIds;

        /// <summary>
        /// Gets the <see cref="OpcViewDescription"/> instance that represents the view to be
        /// browsed for the node and its references.
        /// </summary>
        /// <value>
        /// An <see cref="OpcViewDescription"/> instance.
        /// </value>
        public OpcViewDescription View => this.view;

        internal OpcBrowseDirection GetBrowseDirection() => this.browseDirection;

        internal void SetBrowseDirection(OpcBrowseDirection value) => this.browseDirection = value;

        internal bool GetIncludeSubtypes() => this.isSubtypeIncluded;

        internal void SetIncludeSubtypes(bool value) => this.isSubtypeIncluded = value;

        /// <summary>
        /// The browse direction and subtype flag in the form the node enumerators set them.
        /// </summary>
        internal OpcBrowseDirection Direction { get => GetBrowseDirection(); set => SetBrowseDirection(value); }

        internal bool IncludeSubtypes { get => GetIncludeSubtypes(); set => SetIncludeSubtypes(value); }

        /// <summary>
        /// Creates the context in which the client browses from this node.
        /// </summary>
        /// <param name="client">The client that browses.</param>
        /// <returns>A new <see cref="Client.OpcBrowseNodeContext"/> of this node.</returns>
        internal Client.OpcBrowseNodeContext CreateContext(Client.OpcClient client)
        {
            return new Client.OpcBrowseNodeContext(client, this);
        }

        /// <summary>
        /// Maps this node onto a stack description; only the first reference type identifier is
        /// sent, so any further entries are not part of the request.
        /// </summary>
        internal Opc.Ua.BrowseDescription ToBrowseDescription(IOpcNamespaceResolver resolver)
        {
            var description = new Opc.Ua.BrowseDescription();

            // The node identifier is resolved against the namespace resolver before unwrapping, so
            // namespace references become stack indices.
            description.NodeId = NodeId is null ? null : ContainerUnwrapper.Unwrap<IOpcContainer<Opc.Ua.NodeId>>(NodeId.Resolve(resolver))?.Content;
            // The reference type identifier is unwrapped without resolving, unlike the node
            // identifier above.
            description.ReferenceTypeId = ContainerUnwrapper.Unwrap<IOpcContainer<Opc.Ua.NodeId>>(ReferenceTypeIds.First())?.Content;

            // Direction, category and options are cast by value, which relies on matching numeric
            // values between these enums and the stack types.
            description.BrowseDirection = (Opc.Ua.BrowseDirection)GetBrowseDirection();
            description.NodeClassMask = (uint)Category;
            description.ResultMask = (uint)Options;
            description.IncludeSubtypes = GetIncludeSubtypes();

            return description;
        }
    }

    /// <summary>
    /// Represents a type-safe collection of <see cref="OpcBrowseNode"/> objects.
    /// </summary>
    public class OpcBrowseNodeCollection : System.Collections.ObjectModel.Collection<OpcBrowseNode>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNodeCollection"/> class.
        /// </summary>
        public OpcBrowseNodeCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseNodeCollection"/> class.
        /// </summary>
        /// <param name="descriptions">
        /// The <see cref="Opc.Ua.BrowseDescriptionCollection"/> instance used to initialize this collection.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="descriptions"/> is <see langword="null"/>.
        /// </exception>
        internal OpcBrowseNodeCollection(Opc.Ua.BrowseDescriptionCollection descriptions)
        {
            ArgumentGuard.NotNull(descriptions, ResourceStringCache.Lookup(414791244), false);

            // Each description becomes its own node, in the same order, so results can be matched
            // back by position.
            foreach (var description in descriptions)
            {
                Add(new OpcBrowseNode(description));
            }
        }
    }
}
