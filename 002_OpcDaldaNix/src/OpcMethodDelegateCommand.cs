namespace Opc.DaldaNix
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    ///   Represents a method command that is invoked using
    ///   specific run-time methods to be called.
    /// </summary>
    public class OpcMethodDelegateCommand
        : IOpcMethodCommand
    {
        /// <summary>
        /// Set in every constructor and checked against null there, so Execute can invoke it
        /// without a null check.
        /// </summary>
        private readonly OpcMethodExecuteCallback executeCallback;
        /// <summary>
        /// Stays null with the single-argument constructor; CanExecute then permits the call.
        /// </summary>
        private readonly OpcMethodCanExecuteCallback canExecuteCallback;
        /// <summary>
        /// Stays null unless all three callbacks are given; CanUserExecute then defers to
        /// CanExecute.
        /// </summary>
        private readonly OpcMethodCanExecuteCallback canUserExecuteCallback;

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMethodDelegateCommand"/> class
        ///   with the specified execute callback.
        /// </summary>
        /// <param name="executeCallback">The callback being executed when executing the method.</param>
        public OpcMethodDelegateCommand(OpcMethodExecuteCallback executeCallback)
        {
            ArgumentValidator.NotNull(executeCallback, nameof(executeCallback), false);

            this.executeCallback = executeCallback;
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMethodDelegateCommand"/> class
        ///   with the specified execute and can-execute callbacks.
        /// </summary>
        /// <param name="executeCallback">The callback being executed when executing the method.</param>
        /// <param name="canExecuteCallback">The callback being executed when checking whether the method can be executed.</param>
        public OpcMethodDelegateCommand(
            OpcMethodExecuteCallback executeCallback,
            OpcMethodCanExecuteCallback canExecuteCallback)
            : this(executeCallback)
        {
            ArgumentValidator.NotNull(canExecuteCallback, nameof(canExecuteCallback), false);

            this.canExecuteCallback = canExecuteCallback;
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMethodDelegateCommand"/> class
        ///   with the specified execute, can-execute, and can-user-execute callbacks.
        /// </summary>
        /// <param name="executeCallback">The callback being executed when executing the method.</param>
        /// <param name="canExecuteCallback">The callback being executed when checking whether the method can be executed.</param>
        /// <param name="canUserExecuteCallback">The callback being executed when checking whether a user can execute the method.</param>
        public OpcMethodDelegateCommand(
            OpcMethodExecuteCallback executeCallback,
            OpcMethodCanExecuteCallback canExecuteCallback,
            OpcMethodCanExecuteCallback canUserExecuteCallback)
            : this(executeCallback, canExecuteCallback)
        {
            ArgumentValidator.NotNull(canUserExecuteCallback, nameof(canUserExecuteCallback), false);

            this.canUserExecuteCallback = canUserExecuteCallback;
        }

        /// <summary>
        ///   Gets a value indicating whether this <see cref="IOpcMethodCommand"/>
        ///   instance can be executed in the specified <paramref name="context"/>.
        /// </summary>
        public bool CanExecute(OpcContext context)
        {
            // With no callback the command can always be executed.
            return this.canExecuteCallback?.Invoke(context) ?? true;
        }

        /// <summary>
        ///   Gets a value indicating whether the user of the specified
        ///   <paramref name="context"/> can execute this <see cref="IOpcMethodCommand"/> instance.
        /// </summary>
        public bool CanUserExecute(OpcContext context)
        {
            // Without a user callback the user check falls back to CanExecute, and from there to
            // true. A separate user callback replaces that check entirely; it is not combined with
            // CanExecute.
            return this.canUserExecuteCallback?.Invoke(context) ?? this.CanExecute(context);
        }

        /// <summary>
        ///   Executes this <see cref="IOpcMethodCommand"/> instance with the specified input and output values.
        /// </summary>
        public void Execute(
            OpcMethodContext context,
            IList<Object> inputArguments,
            IList<Object> outputArguments)
        {
            // Exceptions from the callback are not caught here. They reach the caller.
            this.executeCallback(
                context,
                inputArguments,
                outputArguments);
        }
    }
}
