using System;
using System.Diagnostics;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a node that holds the information of an <see cref="OpcAnalogItemNode"/>.
    /// </summary>
    public class OpcAnalogItemNodeInfo : OpcVariableNodeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcEngineeringUnitInfo _engineeringUnit;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcValueRange _engineeringUnitRange;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private OpcValueRange _instrumentRange;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isInitialized;

        /// <summary>
        /// Initializes a new instance of <see cref="OpcAnalogItemNodeInfo"/> with the
        /// specified node browsing context and reference description.
        /// </summary>
        /// <param name="context">The node browsing context referencing the node from where
        ///  browsing is performed.</param>
        /// <param name="reference">The node reference description with node information
        ///  relatived to a was looked up.</param>
        internal OpcAnalogItemNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription reference)
            : base(context, reference)
        {

        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcAnalogItemNodeInfo"/> with the
        /// specified node and reference description.
        /// </summary>
        /// <param name="node">The parent node information.</param>
        /// <param name="reference">The node reference description with node information
        ///  relatived to a was looked up.</param>
        internal OpcAnalogItemNodeInfo(OpcNodeInfo node, OpcReferenceDescription reference)
            : base(node, reference)
        {

        }

        /// <summary>
        /// Gets the engineering unit of the analog item node.
        /// </summary>
        public OpcEngineeringUnitInfo EngineeringUnit
        {
            get
            {
                this.Initialize();
                return _engineeringUnit;
            }
        }

        /// <summary>
        /// Gets the range of the engineering unit of the analog item node.
        /// </summary>
        public OpcValueRange EngineeringUnitRange
        {
            get
            {
                this.Initialize();
                return _engineeringUnitRange;
            }
        }

        /// <summary>
        /// Gets the instrument value range of the analog item node.
        /// </summary>
        public OpcValueRange InstrumentRange
        {
            get
            {
                this.Initialize();
                return _instrumentRange;
            }
        }

        /// <summary>
        /// Initializes the member of the analog item node.
        /// </summary>
        private void Initialize()
        {
            if (!_isInitialized)
            {
                // Only HasProperty children are read, and each one is matched by its browse name.
                var nodeChildren = this.Children(OpcReferenceType.HasProperty);

                foreach (var nodeChild in nodeChildren)
                {
                    OpcAttributeInfo attribute = null;

                    // Name matching is case sensitive; children with other names are ignored, and
                    // a missing property leaves its field null.
                    switch (nodeChild.Name.Value)
                    {
                        case "EngineeringUnits":
                            attribute = nodeChild.Attribute(OpcAttribute.Value);
                            // A value of another type, or a failed read, becomes null through the
                            // as cast rather than throwing.
                            _engineeringUnit = attribute?.Value?.Value is Opc.Ua.EUInformation unit ? unit : attribute?.Value?.Value as OpcEngineeringUnitInfo;
                            break;

                        case "EURange":
                            attribute = nodeChild.Attribute(OpcAttribute.Value);
                            _engineeringUnitRange = attribute?.Value?.Value is Opc.Ua.Range range ? range : attribute?.Value?.Value as OpcValueRange;
                            break;

                        case "InstrumentRange":
                            attribute = nodeChild.Attribute(OpcAttribute.Value);
                            _instrumentRange = attribute?.Value?.Value is Opc.Ua.Range instrument ? instrument : attribute?.Value?.Value as OpcValueRange;
                            break;
                    }
                }

                // The flag is set even when no properties were found, so the node is browsed only
                // once per instance and later changes on the server are not seen.
                _isInitialized = true;
            }
        }
    }
}
