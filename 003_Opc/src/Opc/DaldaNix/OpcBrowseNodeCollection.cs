namespace Opc.DaldaNix;

using Opc.Ua;

using System.Collections.ObjectModel;

/// <summary>
/// Provides a collection of <see cref="OpcBrowseNode"/> objects.
/// </summary>
public class OpcBrowseNodeCollection : Collection<OpcBrowseNode>
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcBrowseNodeCollection"/> class.
    /// </summary>
    public OpcBrowseNodeCollection()
    {
    }

    internal OpcBrowseNodeCollection(BrowseDescriptionCollection list)
    {
        Guard.ThrowIfNullDeep(list, nameof(list), false);

        foreach (BrowseDescription browseDescription in list)
        {
            // Each description becomes its own wrapper, keeping the source order.
            this.Add(new OpcBrowseNode(browseDescription));
        }
    }
    #endregion Constructors
}
