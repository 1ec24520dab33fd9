namespace Opc.DaldaNix;

using Opc.Ua;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// Represents a node in a server's address space that must be browsed.
/// </summary>
[DebuggerDisplay("Browse.Node: {NodeId}")]
public class OpcBrowseNode : Opc.DaldaNix.Services.OpcNodeServiceCommand
{
    #region Fields

    private OpcAttributes? m_includedAttributes;
    private OpcNodeCategory m_requestedCategories;
    private OpcBrowseNodeDegree m_degree;
    private OpcBrowseOptions m_options;
    private readonly OpcReadOnlyReferenceTypeCollection m_referenceTypes;
    private readonly OpcReadOnlyNodeIdCollection m_referenceTypeIds;
    private readonly OpcViewDescription m_view;
    private OpcBrowseDirection m_browseDirection;
    private Boolean m_includeReferenceSubtypes;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with the default <see cref="OpcReferenceType.HierarchicalReferences"/>.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="nodeId"/> is <see langword="null"/>.
    /// </exception>
    public OpcBrowseNode(OpcNodeId nodeId)
        : this(nodeId, new[] { OpcReferenceType.HierarchicalReferences })
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with the default <see cref="OpcReferenceType.HierarchicalReferences"/>.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="degree">
    /// One of the enumeration values that specifies the browse degree.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="nodeId"/> is <see langword="null"/>.
    /// </exception>
    public OpcBrowseNode(OpcNodeId nodeId, OpcBrowseNodeDegree degree)
        : this(nodeId, degree, new[] { OpcReferenceType.HierarchicalReferences })
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with specified <see cref="OpcReferenceType"/> values.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="referenceTypes">
    /// The collection of <see cref="OpcReferenceType"/> values to follow
    /// from source to destination of found children.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="referenceTypes"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcNodeId nodeId, IEnumerable<OpcReferenceType> referenceTypes)
        : this(OpcViewDescription.Default, nodeId, referenceTypes)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with specified reference type node identifiers.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="referenceTypeIds">
    /// The collection of <see cref="OpcReferenceType"/> node identifiers to follow
    /// from source to destination of found children.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="referenceTypeIds"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcNodeId nodeId, IEnumerable<OpcNodeId> referenceTypeIds)
        : this(OpcViewDescription.Default, nodeId, referenceTypeIds)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with specified <see cref="OpcReferenceType"/> values.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="degree">
    /// One of the enumeration values that specifies the browse degree.
    /// </param>
    /// <param name="referenceTypes">
    /// The collection of <see cref="OpcReferenceType"/> values to follow
    /// from source to destination of found children.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="referenceTypes"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcNodeId nodeId, OpcBrowseNodeDegree degree, IEnumerable<OpcReferenceType> referenceTypes)
        : this(OpcViewDescription.Default, nodeId, degree, referenceTypes)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with specified <see cref="OpcReferenceType"/> values.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="degree">
    /// One of the enumeration values that specifies the browse degree.
    /// </param>
    /// <param name="referenceTypeIds">
    /// The collection of <see cref="OpcReferenceType"/> node identifiers to follow
    /// from source to destination of found children.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="referenceTypeIds"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcNodeId nodeId, OpcBrowseNodeDegree degree, IEnumerable<OpcNodeId> referenceTypeIds)
        : this(OpcViewDescription.Default, nodeId, degree, referenceTypeIds)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with specified <see cref="OpcReferenceType"/> values.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="referenceTypes">
    /// The collection of <see cref="OpcReferenceType"/> values to follow
    /// from source to destination of found children.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="referenceTypes"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcNodeId nodeId, params OpcReferenceType[] referenceTypes)
        : this(nodeId, (IEnumerable<OpcReferenceType>)referenceTypes)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with specified reference type node identifiers.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="referenceTypeIds">
    /// The collection of <see cref="OpcReferenceType"/> node identifiers to follow
    /// from source to destination of found children.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="referenceTypeIds"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcNodeId nodeId, params OpcNodeId[] referenceTypeIds)
        : this(nodeId, (IEnumerable<OpcNodeId>)referenceTypeIds)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with specified <see cref="OpcReferenceType"/> values.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="degree">
    /// One of the enumeration values that specifies the browse degree.
    /// </param>
    /// <param name="referenceTypes">
    /// The collection of <see cref="OpcReferenceType"/> values to follow
    /// from source to destination of found children.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="referenceTypes"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcNodeId nodeId, OpcBrowseNodeDegree degree, params OpcReferenceType[] referenceTypes)
        : this(nodeId, degree, (IEnumerable<OpcReferenceType>)referenceTypes)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with specified <see cref="OpcReferenceType"/> values.
    /// </summary>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="degree">
    /// One of the enumeration values that specifies the browse degree.
    /// </param>
    /// <param name="referenceTypeIds">
    /// The collection of <see cref="OpcReferenceType"/> node identifiers to follow
    /// from source to destination of found children.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="referenceTypeIds"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcNodeId nodeId, OpcBrowseNodeDegree degree, params OpcNodeId[] referenceTypeIds)
        : this(nodeId, degree, (IEnumerable<OpcNodeId>)referenceTypeIds)
    {
    }

    #region "OpcBrowseNode(OpcViewDescription, OpcNodeId)"

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
    /// The collection of <see cref="OpcReferenceType"/> to follow from source to destination of
    /// found children default to <see cref="OpcReferenceType.HierarchicalReferences"/>.
    /// </summary>
    /// <param name="view">
    /// The <see cref="OpcViewDescription"/> of the view to browse.
    /// </param>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="view"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId)
        : this(view, nodeId, new[] { OpcReferenceType.HierarchicalReferences })
    {
    }

    #endregion "OpcBrowseNode(OpcViewDescription, OpcNodeId)"

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class.
    /// The collection of <see cref="OpcReferenceType"/> values to follow from
    /// source to destination of found children defaults to
    /// <see cref="OpcReferenceType.HierarchicalReferences"/>.
    /// </summary>
    /// <param name="view">
    /// The <see cref="OpcViewDescription"/> of the view to browse.
    /// </param>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="degree">
    /// One of the enumeration values that specifies the browse degree.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="view"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, OpcBrowseNodeDegree degree)
        : this(view, nodeId, degree, new[] { OpcReferenceType.HierarchicalReferences })
    {
    }

    #region "OpcBrowseNode(OpcViewDescription, OpcNodeId, IEnumerable<OpcReferenceType>)"

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with specified collection of <see cref="OpcReferenceType"/> values
    /// to follow from source to destination of found children.
    /// </summary>
    /// <param name="view">
    /// The <see cref="OpcViewDescription"/> of the view to browse.
    /// </param>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="referenceTypes">
    /// The collection of <see cref="OpcReferenceType"/> values to follow
    /// from source to destination of found children.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="view"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or</para>
    /// <para><paramref name="referenceTypes"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, IEnumerable<OpcReferenceType> referenceTypes)
        : base(nodeId)
    {
        Guard.ThrowIfNullDeep(view, nameof(view), false);
        Guard.ThrowIfNullDeep(referenceTypes, nameof(referenceTypes), false);

        m_view = view;
        // An empty list means hierarchical references, so the browse always has at least one type
        // to follow.
        if (!referenceTypes.Any())
        {
            referenceTypes = new[] { OpcReferenceType.HierarchicalReferences };
        }
        m_referenceTypes = new OpcReadOnlyReferenceTypeCollection(referenceTypes);

        // Types that map to a null or empty node id are dropped, so ReferenceTypeIds may hold
        // fewer items than ReferenceTypes.
        IEnumerable<OpcNodeId> referenceTypeIds = referenceTypes
            .Select(o => new { Type = o, TypeId = OpcReferenceTypes.GetNodeId(o) })
            .Where(o => !OpcNodeId.IsNullOrEmpty(o.TypeId))
            .Select(o => o.TypeId);
        m_referenceTypeIds = new OpcReadOnlyNodeIdCollection(referenceTypeIds);

        // Options default to IncludeAll; Category and Degree keep their enum default values.
        this.Options = OpcBrowseOptions.IncludeAll;
    }

    #endregion "OpcBrowseNode(OpcViewDescription, OpcNodeId, IEnumerable<OpcReferenceType>)"

    #region "OpcBrowseNode(OpcViewDescription, OpcNodeId, IEnumerable<OpcNodeId>)"

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with specified collection of <see cref="OpcReferenceType"/> values
    /// to follow from source to destination of found children.
    /// </summary>
    /// <param name="view">
    /// The <see cref="OpcViewDescription"/> of the view to browse.
    /// </param>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="referenceTypeIds">
    /// The collection of <see cref="OpcReferenceType"/> node identifiers to follow
    /// from source to destination of found children.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="view"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or</para>
    /// <para><paramref name="referenceTypeIds"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, IEnumerable<OpcNodeId> referenceTypeIds)
        : base(nodeId)
    {
        Guard.ThrowIfNullDeep(view, nameof(view), false);
        // Unlike the enum overload, this also rejects null elements inside the sequence.
        Guard.ThrowIfNullDeep(referenceTypeIds, nameof(referenceTypeIds), true);

        m_view = view;
        // Any() and the later Select enumerate the caller's sequence; a sequence that can only be
        // enumerated once breaks here.
        if (!referenceTypeIds.Any())
        {
            referenceTypeIds = new[] { OpcReferenceTypes.HierarchicalReferences };
        }
        m_referenceTypeIds = new OpcReadOnlyNodeIdCollection(referenceTypeIds);

        // Ids that name no well-known reference type are kept as ids but are missing from
        // ReferenceTypes.
        IEnumerable<OpcReferenceType> referenceTypes = referenceTypeIds
            .Select(o => new { TypeId = o, Type = OpcReferenceTypes.GetReferenceType(o) })
            .Where(o => (o.Type != null))
            .Select(o => o.Type!.Value);
        m_referenceTypes = new OpcReadOnlyReferenceTypeCollection(referenceTypes);

        this.Options = OpcBrowseOptions.IncludeAll;
    }

    #endregion "OpcBrowseNode(OpcViewDescription, OpcNodeId, IEnumerable<OpcNodeId>)"

    #region "OpcBrowseNode(OpcViewDescription, OpcNodeId, OpcBrowseNodeDegree, IEnumerable<OpcReferenceType>)"

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with specified collection of <see cref="OpcReferenceType"/> values
    /// to follow from source to destination of found children.
    /// </summary>
    /// <param name="view">
    /// The <see cref="OpcViewDescription"/> of the view to browse.
    /// </param>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="degree">
    /// One of the enumeration values that specifies the browse degree.
    /// </param>
    /// <param name="referenceTypes">
    /// The collection of <see cref="OpcReferenceType"/> values to follow
    /// from source to destination of found children.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="view"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or</para>
    /// <para><paramref name="referenceTypes"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, OpcBrowseNodeDegree degree, IEnumerable<OpcReferenceType> referenceTypes)
        : this(view, nodeId, referenceTypes)
    {
        // Runs after the chained constructor, so the given degree replaces the default.
        this.Degree = degree;
    }

    #endregion "OpcBrowseNode(OpcViewDescription, OpcNodeId, OpcBrowseNodeDegree, IEnumerable<OpcReferenceType>)"

    #region "OpcBrowseNode(OpcViewDescription, OpcNodeId, OpcBrowseNodeDegree, IEnumerable<OpcNodeId>)"

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with specified collection of <see cref="OpcReferenceType"/> values
    /// to follow from source to destination of found children.
    /// </summary>
    /// <param name="view">
    /// The <see cref="OpcViewDescription"/> of the view to browse.
    /// </param>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="degree">
    /// One of the enumeration values that specifies the browse degree.
    /// </param>
    /// <param name="referenceTypeIds">
    /// The collection of <see cref="OpcReferenceType"/> node identifiers to follow
    /// from source to destination of found children.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="view"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or</para>
    /// <para><paramref name="referenceTypeIds"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, OpcBrowseNodeDegree degree, IEnumerable<OpcNodeId> referenceTypeIds)
        : this(view, nodeId, referenceTypeIds)
    {
        this.Degree = degree;
    }

    #endregion "OpcBrowseNode(OpcViewDescription, OpcNodeId, OpcBrowseNodeDegree, IEnumerable<OpcNodeId>)"

    #region "OpcBrowseNode(OpcViewDescription, OpcNodeId, params OpcReferenceType[])"

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with specified <see cref="OpcReferenceType"/> values.
    /// </summary>
    /// <param name="view">
    /// The <see cref="OpcViewDescription"/> of the view to browse.
    /// </param>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="referenceTypes">
    /// The collection of <see cref="OpcReferenceType"/> values to follow
    /// from source to destination of found children.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="referenceTypes"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, params OpcReferenceType[] referenceTypes)
        : this(view, nodeId, (IEnumerable<OpcReferenceType>)referenceTypes)
    {
    }

    #endregion "OpcBrowseNode(OpcViewDescription, OpcNodeId, params OpcReferenceType[])"

    #region "OpcBrowseNode(OpcViewDescription, OpcNodeId, OpcBrowseNodeDegree, params OpcReferenceType[])"

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with specified <see cref="OpcReferenceType"/> values.
    /// </summary>
    /// <param name="view">
    /// The <see cref="OpcViewDescription"/> of the view to browse.
    /// </param>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="degree">
    /// One of the enumeration values that specifies the browse degree.
    /// </param>
    /// <param name="referenceTypes">
    /// The collection of <see cref="OpcReferenceType"/> values to follow
    /// from source to destination of found children.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="view"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="referenceTypes"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, OpcBrowseNodeDegree degree, params OpcReferenceType[] referenceTypes)
        : this(view, nodeId, degree, (IEnumerable<OpcReferenceType>)referenceTypes)
    {
    }

    #endregion "OpcBrowseNode(OpcViewDescription, OpcNodeId, OpcBrowseNodeDegree, params OpcReferenceType[])"

    #region "OpcBrowseNode(OpcViewDescription, OpcNodeId, OpcBrowseNodeDegree, params OpcNodeId[])"

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNode"/> class
    /// with specified reference type node identifiers.
    /// </summary>
    /// <param name="view">
    /// The <see cref="OpcViewDescription"/> of the view to browse.
    /// </param>
    /// <param name="nodeId">
    /// The <see cref="OpcNodeId"/> of the <see cref="IOpcNode"/> to browse.
    /// </param>
    /// <param name="degree">
    /// One of the enumeration values that specifies the browse degree.
    /// </param>
    /// <param name="referenceTypeIds">
    /// The collection of <see cref="OpcReferenceType"/> node identifiers to follow
    /// from source to destination of found children.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <para><paramref name="view"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="nodeId"/> is <see langword="null"/>.</para>
    /// <para>-or-</para>
    /// <para><paramref name="referenceTypeIds"/> is <see langword="null"/>.</para>
    /// </exception>
    public OpcBrowseNode(OpcViewDescription view, OpcNodeId nodeId, OpcBrowseNodeDegree degree, params OpcNodeId[] referenceTypeIds)
        : this(view, nodeId, degree, (IEnumerable<OpcNodeId>)referenceTypeIds)
    {
    }

    #endregion "OpcBrowseNode(OpcViewDescription, OpcNodeId, OpcBrowseNodeDegree, params OpcNodeId[])"

    /// <summary>
    /// Bypasses the base constructor that takes a node id, so the node id is assigned through
    /// SetNodeId instead.
    /// </summary>
    internal OpcBrowseNode(BrowseDescription other)
    {
        Guard.ThrowIfNullDeep(other, nameof(other), false);

        // The view stays null on this path, because m_view is never assigned here.
        this.SetNodeId((OpcNodeId)other.NodeId);
        this.Category = (OpcNodeCategory)other.NodeClassMask;
        this.Options = (OpcBrowseOptions)other.ResultMask;

        OpcNodeId referenceTypeId = new OpcNodeId(other.ReferenceTypeId);
        // A browse description carries exactly one reference type, so both collections hold one
        // entry at most.
        m_referenceTypeIds = new OpcReadOnlyNodeIdCollection(new[] { referenceTypeId });

        var referenceType = OpcReferenceTypes.GetReferenceType(referenceTypeId);
        // An id that is not a known reference type leaves ReferenceTypes empty, but
        // ReferenceTypeIds still holds the id.
        if (referenceType == null)
        {
            m_referenceTypes = new OpcReadOnlyReferenceTypeCollection(Array.Empty<OpcReferenceType>());
        }
        else
        {
            m_referenceTypes = new OpcReadOnlyReferenceTypeCollection(new[] { referenceType.Value });
        }
    }
    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets or sets the collection of the attributes to include.
    /// </summary>
    /// <value>
    /// An <see cref="OpcAttributes"/> object that represents the attributes
    /// to include in a read request; or <see langword="null"/>
    /// not override the default assigned attributes.
    /// The default is <see langword="null"/>.
    /// </value>
    /// <seealso cref="OpcBrowseServices.ReadNode(OpcNodeId)"/>
    /// <seealso cref="OpcBrowseServices.ReadNode(OpcNodeId, OpcBrowseNodeDegree)"/>
    /// <seealso cref="OpcBrowseServices.BrowseNode(OpcBrowseNode)"/>
    /// <seealso cref="OpcBrowseServices.BrowseNodes(OpcBrowseNode[])"/>
    /// <seealso cref="OpcBrowseServices.BrowseNodes(IEnumerable{OpcBrowseNode})"/>
    public OpcAttributes? Attributes
    {
        get => m_includedAttributes;
        set => m_includedAttributes = value;
    }

    /// <summary>
    /// Gets or sets the categories of nodes to find.
    /// </summary>
    /// <value>
    /// The <see cref="OpcNodeCategory"/> values to find. The default is <see cref="OpcNodeCategory.All"/>.
    /// </value>
    /// <seealso cref="OpcBrowseServices.ReadNode(OpcNodeId)"/>
    /// <seealso cref="OpcBrowseServices.ReadNode(OpcNodeId, OpcBrowseNodeDegree)"/>
    /// <seealso cref="OpcBrowseServices.BrowseNode(OpcBrowseNode)"/>
    /// <seealso cref="OpcBrowseServices.BrowseNodes(OpcBrowseNode[])"/>
    /// <seealso cref="OpcBrowseServices.BrowseNodes(IEnumerable{OpcBrowseNode})"/>
    public OpcNodeCategory Category
    {
        get => m_requestedCategories;
        set => m_requestedCategories = value;
    }

    /// <summary>
    /// Gets or sets the degree to which the server is to browse the address space.
    /// </summary>
    /// <value>
    /// One of the <see cref="OpcBrowseNodeDegree"/> values that specifies to which degree the server is
    /// to browse the address space. The default is <see cref="OpcBrowseNodeDegree.OneLevel"/>.
    /// </value>
    /// <seealso cref="OpcBrowseServices.ReadNode(OpcNodeId)"/>
    /// <seealso cref="OpcBrowseServices.ReadNode(OpcNodeId, OpcBrowseNodeDegree)"/>
    /// <seealso cref="OpcBrowseServices.BrowseNode(OpcBrowseNode)"/>
    /// <seealso cref="OpcBrowseServices.BrowseNodes(OpcBrowseNode[])"/>
    /// <seealso cref="OpcBrowseServices.BrowseNodes(IEnumerable{OpcBrowseNode})"/>
    public OpcBrowseNodeDegree Degree
    {
        get => m_degree;
        set => m_degree = value;
    }

    /// <summary>
    /// Gets or sets the options that should be returned of a browsed node.
    /// </summary>
    /// <value>
    /// One of the <see cref="OpcBrowseOptions"/> values that specifies which node information should be returned.
    /// The default is <see cref="OpcBrowseOptions.IncludeAll"/>.
    /// </value>
    /// <seealso cref="OpcBrowseServices.ReadNode(OpcNodeId)"/>
    /// <seealso cref="OpcBrowseServices.ReadNode(OpcNodeId, OpcBrowseNodeDegree)"/>
    /// <seealso cref="OpcBrowseServices.BrowseNode(OpcBrowseNode)"/>
    /// <seealso cref="OpcBrowseServices.BrowseNodes(OpcBrowseNode[])"/>
    /// <seealso cref="OpcBrowseServices.BrowseNodes(IEnumerable{OpcBrowseNode})"/>
    public OpcBrowseOptions Options
    {
        get => m_options;
        set => m_options = value;
    }

    /// <summary>
    /// Gets the collection of <see cref="OpcReferenceType"/> values to follow
    /// of the node to find.
    /// </summary>
    /// <value>
    /// An <see cref="OpcReadOnlyReferenceTypeCollection"/> containing the collection of
    /// <see cref="OpcReferenceType"/> values to follow of the node to find.
    /// The default is <see cref="OpcReferenceType.HierarchicalReferences"/>.
    /// </value>
    /// <seealso cref="OpcBrowseServices.ReadNode(OpcNodeId)"/>
    /// <seealso cref="OpcBrowseServices.ReadNode(OpcNodeId, OpcBrowseNodeDegree)"/>
    /// <seealso cref="OpcBrowseServices.BrowseNode(OpcBrowseNode)"/>
    /// <seealso cref="OpcBrowseServices.BrowseNodes(OpcBrowseNode[])"/>
    /// <seealso cref="OpcBrowseServices.BrowseNodes(IEnumerable{OpcBrowseNode})"/>
    public OpcReadOnlyReferenceTypeCollection ReferenceTypes => m_referenceTypes;

    /// <summary>
    /// Gets the collection of <see cref="OpcReferenceType"/> node identifiers to follow
    /// of the node to find.
    /// </summary>
    /// <value>
    /// An <see cref="OpcReadOnlyNodeIdCollection"/> containing the collection of
    /// <see cref="OpcReferenceType"/> node identifiers to follow of the node to find.
    /// The default is <see cref="OpcReferenceType.HierarchicalReferences"/>.
    /// </value>
    /// <seealso cref="OpcBrowseServices.ReadNode(OpcNodeId)"/>
    /// <seealso cref="OpcBrowseServices.ReadNode(OpcNodeId, OpcBrowseNodeDegree)"/>
    /// <seealso cref="OpcBrowseServices.BrowseNode(OpcBrowseNode)"/>
    /// <seealso cref="OpcBrowseServices.BrowseNodes(OpcBrowseNode[])"/>
    /// <seealso cref="OpcBrowseServices.BrowseNodes(IEnumerable{OpcBrowseNode})"/>
    public OpcReadOnlyNodeIdCollection ReferenceTypeIds => m_referenceTypeIds;

    /// <summary>
    /// Gets the view description of the meta model component of OPC UA to browse.
    /// </summary>
    /// <value>
    /// An <see cref="OpcViewDescription"/> of the meta model component of OPC UA to browse.
    /// </value>
    public OpcViewDescription View => m_view;

    #endregion Properties

    #region Methods

    internal OpcBrowseDirection GetBrowseDirection()
    {
        return m_browseDirection;
    }

    /// <summary>
    /// Direction and subtype inclusion can only be set internally; they default to enum value zero
    /// and false.
    /// </summary>
    internal void SetBrowseDirection(OpcBrowseDirection value)
    {
        m_browseDirection = value;
    }

    internal Boolean GetIncludeSubtypes()
    {
        return m_includeReferenceSubtypes;
    }

    internal void SetIncludeSubtypes(Boolean value)
    {
        m_includeReferenceSubtypes = value;
    }

    internal BrowseDescription ToBrowseDescription(IOpcNamespaceResolver session)
    {
        BrowseDescription browse = new BrowseDescription
        {
            NodeId = this.NodeId is null ? null : ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>(this.NodeId.Resolve(session))?.Content,
            ReferenceTypeId = ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>(this.ReferenceTypeIds.First())?.Content,
            BrowseDirection = (BrowseDirection)this.GetBrowseDirection(),
            NodeClassMask = (UInt32)this.Category,
            ResultMask = (UInt32)this.Options,
            IncludeSubtypes = this.GetIncludeSubtypes()
        };

        return browse;
    }

    #endregion Methods
}
