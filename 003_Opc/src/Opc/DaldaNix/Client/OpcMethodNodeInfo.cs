using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides basic information about a method node.
    /// </summary>
    public class OpcMethodNodeInfo : OpcNodeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<OpcArgumentInfo> inputArguments;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<OpcArgumentInfo> outputArguments;

        #region Constructors

        internal OpcMethodNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription reference) : base(context, reference)
        {
        }

        internal OpcMethodNodeInfo(OpcNodeInfo source, OpcReferenceDescription reference) : base(source, reference)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the input arguments of this method node.
        /// </summary>
        /// <returns>
        /// An array of <see cref="OpcArgumentInfo"/> item objects that contain
        /// information about the input arguments of this method node.
        /// </returns>
        public OpcArgumentInfo[] GetInputArguments()
        {
            // Arguments are read from the server once and cached; each call returns a fresh array,
            // so callers cannot change the cache.
            if (inputArguments == null)
            {
                inputArguments = new List<OpcArgumentInfo>(EnumerateArguments("InputArguments"));
            }
            return inputArguments.ToArray();
        }

        /// <summary>
        /// Returns the output arguments of this method node.
        /// </summary>
        /// <returns>
        /// An array of <see cref="OpcArgumentInfo"/> item objects that contain
        /// information about the output arguments of this method node.
        /// </returns>
        public OpcArgumentInfo[] GetOutputArguments()
        {
            if (outputArguments == null)
            {
                outputArguments = new List<OpcArgumentInfo>(EnumerateArguments("OutputArguments"));
            }
            return outputArguments.ToArray();
        }

        #endregion

        #region Private Methods

        private IEnumerable<OpcArgumentInfo> EnumerateArguments(string browseName)
        {
            var reference = OpcReferenceType.HasProperty;
            var relatives = RelativeTo(OpcDepth.Child, reference);
            // Arguments come from HasProperty children that are variables with the exact browse
            // name, such as "InputArguments" or "OutputArguments".
            var arguments = relatives
                .Children(OpcNodeCategory.Variable)
                .Where(node => node.BrowseName == browseName);

            foreach (var argument in arguments)
            {
                // Each matching property holds an array of arguments; every entry of every match
                // is returned in order.
                foreach (var value in argument.Value<OpcArgumentInfo[]>())
                {
                    yield return value;
                }
            }
        }

        #endregion
    }
}
