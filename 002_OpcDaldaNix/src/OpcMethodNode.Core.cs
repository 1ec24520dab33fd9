using System;

using Opc.Ua;

namespace Opc.DaldaNix
{
    public partial class OpcMethodNode
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class executed through a callback.
        /// </summary>
        internal OpcMethodNode(MethodState content, IOpcNode parent, OpcName name, OpcNodeId id, Delegate callback)
            : base(content, parent, name, id)
        {
            InitializeAsMethod(content);
            ChangeCallback(callback);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMethodNode"/> class executed through a command.
        /// </summary>
        internal OpcMethodNode(MethodState content, IOpcNode parent, OpcName name, OpcNodeId id, IOpcMethodCommand command, OpcArgument[] inputArguments, OpcArgument[] outputArguments)
            : base(content, parent, name, id)
        {
            InitializeAsMethod(content);

            _command = command;
            _inputArguments = ConvertToArgumentCollection(inputArguments ?? Array.Empty<OpcArgument>(), content?.InputArguments);
            _outputArguments = ConvertToArgumentCollection(outputArguments ?? Array.Empty<OpcArgument>(), content?.OutputArguments);
        }

        #endregion

        #region M:ChangeCallback(Delegate)

        /// <summary>
        /// Replaces the callback and the arguments taken from its signature.
        /// </summary>
        private protected void ChangeCallback(Delegate callback)
        {
            Callback = callback;
            _invoker = callback != null ? new DelegateInvoker(callback) : null;

            _inputArguments = _invoker?.GetInputArguments() ?? new OpcReadOnlyArgumentCollection(Array.Empty<OpcArgument>());
            _outputArguments = _invoker?.GetOutputArguments() ?? new OpcReadOnlyArgumentCollection(Array.Empty<OpcArgument>());
        }

        #endregion
    }
}
