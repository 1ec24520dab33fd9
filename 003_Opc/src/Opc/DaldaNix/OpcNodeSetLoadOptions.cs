using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Gets or sets the options that can be used to manipulate the node set load process.
    /// </summary>
    [Flags]
    public enum OpcNodeSetLoadOptions
    {
        /// <summary>
        /// No option are specified. This is the default value.
        /// </summary>
        None = 0x0000,

        /// <summary>
        /// The XML file contains self-closing tags and no content e.g. &lt;myNode ... /&gt; This enables a faster way to parse the XML file.
        /// </summary>
        ContainsSelfClosingTags = 0x0001
    }
}
