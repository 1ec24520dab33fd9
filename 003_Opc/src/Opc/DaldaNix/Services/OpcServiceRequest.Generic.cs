using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services {

	/// <summary>
	/// Serves as the base class for service requests used for communicating with a server.
	/// </summary>
	/// <typeparam name="TCommand">
	/// The type that specifies a command that is created by a service request.
	/// </typeparam>
	/// <typeparam name="TCommands">
	/// The type that specifies a collection of commands that are created by a service request.
	/// </typeparam>
	/// <remarks>
	/// Use <see cref="OpcServiceRequest{TCommand, TCommands}"/> as base class for your own services. The OPC part that
	/// implemented <see cref="OpcServiceRequest{TCommand, TCommands}"/> basically represents a call to an external service, 
	/// where the members of this type define the request format for that call.
	/// At run time, the contract specific instance of <see cref="OpcServiceRequest{TCommand, TCommands}"/> is serialized into 
	/// request messages formatted so that the external service can process it. T
	/// he external service uses a service implementation that is compliant with the 
	/// contract described in OPC. Over time, the external service version might change, potentially causing the 
	/// <see cref="OpcServiceRequest{TCommand, TCommands}"/> and the contract formats to go out of synchronization. 
	/// This can happen when a change is made to an already deployed 
	/// <see cref="OpcServiceRequest{TCommand, TCommands}"/>, creating a mismatch between the request messages an older service version expects 
	/// and the request messages the client actually sends.
	/// </remarks>
	/// <seealso cref="IOpcServiceRequest"/>
	public abstract class OpcServiceRequest<TCommand, TCommands> : OpcServiceRequest
	where TCommand  : class
	where TCommands : IList<TCommand>, new() {

		private TCommands commandList;


		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServiceRequest{TCommand, TCommands}"/> class.
		/// </summary>
		/// <param name="commands">The commands.</param>
		protected OpcServiceRequest(IEnumerable<TCommand> commands)
		: this(new OpcServiceRequestHeader(), commands) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServiceRequest{TCommand, TCommands}"/> class.
		/// </summary>
		/// <param name="commands">The commands.</param>
		protected OpcServiceRequest(params TCommand[] commands)
		: this((IEnumerable<TCommand>)commands) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcServiceRequest{TCommand, TCommands}"/> class.
		/// </summary>
		/// <param name="header">The context and metadata needed to process a service request.</param>
		/// <param name="commands">The commands.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="header"/> is <see langword="null"/> or <br/>
		/// <paramref name="commands"/> is <see langword="null"/>.
		/// </exception>
		protected OpcServiceRequest(IOpcServiceRequestHeader header, IEnumerable<TCommand> commands)
		: base(header) {
			// Checked after the base constructor has already bound the header and built the
			// content.
			Guard.ThrowIfNullDeep(commands, nameof(commands), false);

			TCommands allCommands;

			// A collection of the exact TCommands type is used as it is, with no copy and keeping
			// any nulls. Any other enumerable is copied with null commands dropped.
			if (commands is TCommands argCommands) {
				allCommands = argCommands;
			}
			else {
				allCommands = new TCommands();

				foreach (var command in commands) {
					if (command != null) {
						allCommands.Add(command);
					}
				}
			}
			Commands = allCommands;
		}

		protected OpcServiceRequest(IOpcServiceRequestHeader header, params TCommand[] commands)
		: this(header, (IEnumerable<TCommand>)commands) {
		}

		private protected OpcServiceRequest(Opc.Ua.IServiceRequest content)
		: base(content) {
		}


		/// <summary>
		/// The commands that should be executed by the service.
		/// </summary>
		public TCommands Commands {
			get => this.commandList;
			protected set => this.commandList = value;
		}
	}
}
