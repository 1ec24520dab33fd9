using System;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public partial class OpcMethodNode
    {
        #region Internal Constructors

        /// <summary>
        /// The constructor the others chain to for a method that runs a delegate: the arguments are
        /// taken from the parameters of the delegate unless the state already declares them.
        /// </summary>
        internal OpcMethodNode(MethodState content, IOpcNode parent, OpcName name, OpcNodeId id, Delegate callback)
            : base(content, parent, name, id)
        {
            InitializeAsMethod(content);

            this.Callback = callback;

            OpcArgument[] inputArguments = Array.Empty<OpcArgument>();
            OpcArgument[] outputArguments = Array.Empty<OpcArgument>();

            if (callback != null)
            {
                _invoker = new DelegateInvoker(callback);
                inputArguments = _invoker.GetInputArguments().ToArray();
                outputArguments = _invoker.GetOutputArguments().ToArray();
            }

            this.InputArguments = ConvertToArgumentCollection(inputArguments, content?.InputArguments);
            this.OutputArguments = ConvertToArgumentCollection(outputArguments, content?.OutputArguments);
        }

        /// <summary>
        /// The constructor the others chain to for a method that runs a command with the arguments
        /// specified, unless the state already declares them.
        /// </summary>
        internal OpcMethodNode(MethodState content, IOpcNode parent, OpcName name, OpcNodeId id, IOpcMethodCommand command, OpcArgument[] inputArguments, OpcArgument[] outputArguments)
            : base(content, parent, name, id)
        {
            InitializeAsMethod(content);

            this.Command = command;

            this.InputArguments = ConvertToArgumentCollection(inputArguments ?? Array.Empty<OpcArgument>(), content?.InputArguments);
            this.OutputArguments = ConvertToArgumentCollection(outputArguments ?? Array.Empty<OpcArgument>(), content?.OutputArguments);
        }

        #endregion
    }
}
