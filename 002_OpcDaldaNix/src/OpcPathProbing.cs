using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an object that can provide a path 
    /// which is checked for existance.
    /// </summary>
    public abstract class OpcPathProbing
    {
        /// <summary>
        /// Backing delegate for Failed; updated only through compare-and-swap in the accessors.
        /// </summary>
        private OpcPathProbingFailedEventHandler failed;

        /// <summary>
        /// Executes the inner logic that should evaluate an existing path
        /// the the object can provide.
        /// </summary>
        /// 
        /// <returns>
        /// An object that specified the file name; or <c>null</c> if non could be provided.
        /// </returns>
        protected abstract string EvaluateCore();

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPathProbing"/> class.
        /// </summary>
        protected OpcPathProbing()
        { }

        /// <summary>
        /// Occurs when checking for the path failed with an error.
        /// </summary>
        public event OpcPathProbingFailedEventHandler Failed
        {
            add
            {
                // Lock-free add: retry until no other thread replaced the delegate between the
                // read and the swap.
                var current = failed;
                OpcPathProbingFailedEventHandler original;
                do
                {
                    original = current;
                    var updated = (OpcPathProbingFailedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref failed, updated, original);
                } while (current != original);
            }
            remove
            {
                // Same compare-and-swap loop as add, so concurrent add and remove never lose a
                // handler.
                var current = failed;
                OpcPathProbingFailedEventHandler original;
                do
                {
                    original = current;
                    var updated = (OpcPathProbingFailedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref failed, updated, original);
                } while (current != original);
            }

        }

        /// <summary>
        /// Evaluate the existing path that this object should provide.
        /// </summary>
        /// 
        /// <returns>
        /// An object that specified the existing path; 
        /// or <c>null</c> if non could be found.
        /// </returns>
        public string Evaluate()
        {
            // Stays null when EvaluateCore throws, so a failure reads the same as "no path".
            string value = null;
            try
            {
                value = EvaluateCore();
            }
            catch (Exception e)
            {
                // Exceptions are reported through Failed rather than thrown to the caller.
                ReportFailed(e);
            }

            // Unify value string
            if (value != null)
            {
                // Whitespace-only results count as no path, e.g. "  " becomes null and " C:\x "
                // becomes "C:\x".
                value = value.Trim();
                if (value.Length == 0)
                {
                    value = null;
                }
            }

            return value;
        }

        /// <summary>
        /// Raises the <see cref="Failed"/> event.
        /// </summary>
        /// 
        /// <param name="e">
        /// An <see cref="OpcPathProbingFailedEventArgs"/> that contains event data.
        /// </param>
        protected virtual void OnFailed(OpcPathProbingFailedEventArgs e)
        {
            // A handler that throws here escapes through Evaluate, because this runs inside the
            // catch block.
            failed?.Invoke(this, e);
        }

        /// <summary>
        /// Calls the <see cref="OnFailed(OpcPathProbingFailedEventArgs)"/> method 
        /// with an <see cref="OpcPathProbingFailedEventArgs"/> that contains the 
        /// specified exception.
        /// </summary>
        /// 
        /// <param name="exception">
        /// The <see cref="Exception"/> that represents the error.
        /// </param>
        protected void ReportFailed(Exception exception)
        {
            ReportFailed(exception,
                null);
        }

        /// <summary>
        /// Calls the <see cref="OnFailed(OpcPathProbingFailedEventArgs)"/> method 
        /// with an <see cref="OpcPathProbingFailedEventArgs"/> that contains the 
        /// specified exception and message.
        /// </summary>
        /// 
        /// <param name="exception">
        /// The <see cref="Exception"/> that represents the error.
        /// </param>
        /// <param name="message">
        /// An object that specifies a composite message.
        /// </param>
        /// <param name="arguments">
        /// An object that specifies the arguments to format the 
        /// <paramref name="message"/>.
        /// </param>
        protected void ReportFailed(Exception exception, string message, params object[] arguments)
        {
            // A null message uses a fixed default text; a non-null one is treated as a format
            // string with the arguments.
            if (message == null)
            {
                message = StringTable.Lookup(414782686);
            }
            else
            {
                // string.Format throws when the arguments do not match the placeholders in the
                // message.
                message = string.Format(message, arguments);
            }

            OnFailed(new OpcPathProbingFailedEventArgs(exception, message));
        }

        /// <summary>
        /// Calls the <see cref="OnFailed(OpcPathProbingFailedEventArgs)"/> method 
        /// with an <see cref="OpcPathProbingFailedEventArgs"/> that contains the 
        /// specified message.
        /// </summary>
        /// 
        /// <param name="message">
        /// An object that specifies a composite message.
        /// </param>
        /// <param name="arguments">
        /// An object that specifies the arguments to format the 
        /// <paramref name="message"/>.
        /// </param>
        protected void ReportFailed(string message, params object[] arguments)
        {
            ReportFailed(null,
                message,
                arguments);
        }
    }
}
