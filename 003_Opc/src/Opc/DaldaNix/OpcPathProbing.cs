using System;
using System.Diagnostics.CodeAnalysis;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides an abstract base class for runtime probing of native libraries. Inheriting
    /// classes evaluate a native library for its presence and maybe the presence of library
    /// dependencies.
    /// </summary>
    public abstract class OpcPathProbing
    {
        #region Fields

        /// <summary>
        /// Backing delegate for Failed. The accessors swap it atomically, so concurrent add and
        /// remove calls lose no subscriber.
        /// </summary>
        private OpcPathProbingFailedEventHandler failedHandler;

        #endregion

        #region Public Properties

        /// <summary>
        /// Occurs when the probing of the native library has failed.
        /// </summary>
        [SuppressMessage(
            "Design", "CA1062:Validate arguments of public methods",
            Justification = "sender can be null (and is).")]
        public event OpcPathProbingFailedEventHandler Failed
        {
            add
            {
                // Take a snapshot of the current chain. The loop below retries until no other
                // thread has changed the field between the read and the write.
                var failedHandlerLocal = this.failedHandler;
                OpcPathProbingFailedEventHandler assumedHandlerLocal;

                do
                {
                    assumedHandlerLocal = failedHandlerLocal;
                    var desiredHandlerLocal = (OpcPathProbingFailedEventHandler)System.Delegate.Combine(assumedHandlerLocal, value);
                    // CompareExchange returns the value it found. If that differs from the assumed
                    // chain, another thread won, and the combine is redone on the newer chain.
                    failedHandlerLocal = System.Threading.Interlocked.CompareExchange(ref this.failedHandler, desiredHandlerLocal, assumedHandlerLocal);
                }
                while (assumedHandlerLocal != failedHandlerLocal);
            }

            remove
            {
                // Same lock-free retry as add, but with Delegate.Remove. Removing a handler that
                // is not subscribed leaves the chain unchanged.
                var failedHandlerLocal = this.failedHandler;
                OpcPathProbingFailedEventHandler assumedHandlerLocal;

                do
                {
                    assumedHandlerLocal = failedHandlerLocal;
                    var desiredHandlerLocal = (OpcPathProbingFailedEventHandler)System.Delegate.Remove(assumedHandlerLocal, value);
                    failedHandlerLocal = System.Threading.Interlocked.CompareExchange(ref this.failedHandler, desiredHandlerLocal, assumedHandlerLocal);
                }
                while (assumedHandlerLocal != failedHandlerLocal);
            }
        }

        #endregion

        #region MustOverride Methods

        /// <summary>
        /// When overwritten, evaluates whether the hosts can evaluate a native backend library
        /// and all its library dependencies.
        /// </summary>
        /// <returns>
        /// Returns the name of the native backend library that can be evaluated.<br/>
        /// If the host can not evaluate the backend library, it may return <c>null</c>.
        /// </returns>
        protected abstract String EvaluateCore();

        #endregion

        #region Methods

        /// <summary>
        /// Evaluates whether the hosts can evaluate a native backend library and all its
        /// library dependencies.
        /// </summary>
        /// <returns>
        /// Returns the name of the native backend library that can be evaluated.<br/>
        /// If the host can not evaluate the backend library, it may return <c>null</c>.
        /// </returns>
        public String Evaluate()
        {
            // Stays null when EvaluateCore throws, so a failing probe reports through Failed and
            // then yields null.
            String libraryName = null;

            // Exceptions from the derived probe are not propagated; they become a Failed event. An
            // exception thrown by a Failed handler still escapes from the catch block.
            try
            {
                libraryName = this.EvaluateCore();
            }
            catch (Exception exception)
            {
                this.ReportFailed(exception);
            }

            if (libraryName != null)
            {
                // Whitespace-only names are normalized to null, so callers need only a null check.
                // Example: "  lib.so " gives "lib.so", and "   " gives null.
                libraryName = libraryName.Trim();

                if (libraryName.Length == 0)
                {
                    libraryName = null;
                }
            }

            return libraryName;
        }

        /// <summary>
        /// Raises the <see cref="Failed"/> event.
        /// </summary>
        /// <param name="e">
        /// An <see cref="OpcPathProbingFailedEventArgs"/> that contains the event data.
        /// </param>
        [SuppressMessage(
            "Design", "CA1062:Validate arguments of public methods",
            Justification = "sender can be null (and is).")]
        [SuppressMessage(
            "Design", "CA1030:Use events where appropriate",
            Justification = "The OnXXX methods are protected and meant to use eventargs to raise event (derived classes must take care on this pattern).")]
        protected virtual void OnFailed(OpcPathProbingFailedEventArgs e)
        {
            // The field is read once through ?. so an unsubscribe between the check and the call
            // cannot cause a null invoke.
            this.failedHandler?.Invoke(this, e);
        }

        /// <summary>
        /// Reports a failure by raising the <see cref="Failed"/> event.
        /// </summary>
        /// <param name="exception">
        /// An <see cref="Exception"/> that indicates the cause of the error.
        /// </param>
        protected void ReportFailed(Exception exception)
        {
            this.ReportFailed(exception, null);
        }

        /// <summary>
        /// Reports a failure by raising the <see cref="Failed"/> event.
        /// </summary>
        /// <param name="exception">
        /// An <see cref="Exception"/> that indicates the cause of the error.
        /// </param>
        /// <param name="message">
        /// A message that describes the failure or a composite format string (similar to
        /// <see cref="String.Format(String,Object[])"/>).
        /// </param>
        /// <param name="arguments">
        /// An array of objects to use when populating the <paramref name="message"/> or
        /// <c>null</c> if no arguments should be formatted.
        /// </param>
        protected void ReportFailed(Exception exception, String message, params Object[] arguments)
        {
            // A null message uses the default text and ignores the arguments. Otherwise the
            // message is a composite format string, so literal braces must be doubled.
            if (message == null)
            {
                message = "Failed to evaluate path probing.";
            }
            else
            {
                message = String.Format(message, arguments);
            }

            this.OnFailed(new OpcPathProbingFailedEventArgs(exception, message));
        }

        /// <summary>
        /// Reports a failure by raising the <see cref="Failed"/> event.
        /// </summary>
        /// <param name="message">
        /// A message that describes the failure or a composite format string (similar to
        /// <see cref="String.Format(String,Object[])"/>).
        /// </param>
        /// <param name="arguments">
        /// An array of objects to use when populating the <paramref name="message"/> or
        /// <c>null</c> if no arguments should be formatted.
        /// </param>
        protected void ReportFailed(String message, params Object[] arguments)
        {
            // No exception is passed, so the event args carry only the formatted message.
            this.ReportFailed(null, message, arguments);
        }

        #endregion
    }
}
