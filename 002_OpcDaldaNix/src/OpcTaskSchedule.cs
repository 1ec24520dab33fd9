using System;
using System.Threading;
using System.Threading.Tasks;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Schedules an <see cref="Action"/> delegate on an execution context.
    /// </summary>
    public static class OpcTaskSchedule
    {
        /// <summary>
        ///   Represents a delegate scheduling the specified <see cref="Action"/> delegate.
        /// </summary>
        /// <param name="action">
        ///   The <see cref="Action"/> delegate to schedule.
        /// </param>
        public delegate void Scheduler(Action action);

        /// <summary>
        /// Volatile so a scheduler assigned on one thread is seen by others without locking. It
        /// backs both CustomScheduler and the obsolete DefaultScheduler.
        /// </summary>
        private static volatile Scheduler s_defaultQueue;

        /// <summary>
        ///   Gets or sets a custom scheduler for <see cref="Action"/> delegates.
        /// </summary>
        /// <value>
        ///   An <see cref="Scheduler"/> delegate scheduling the specified <see cref="Action"/> delegate.
        /// </value>
        [Obsolete("Use CustomScheduler instead.")]
        public static Scheduler DefaultScheduler
        {
            get
            {
                // Unlike CustomScheduler, this never returns null. With nothing set, it yields a
                // new thread-pool scheduler on each call.
                return CustomScheduler ?? new Scheduler(action => Task.Run(action));
            }
            set
            {
                CustomScheduler = value;
            }
        }

        /// <summary>
        ///   Gets or sets a custom scheduler for <see cref="Action"/> delegates.
        /// </summary>
        /// <value>
        ///   An <see cref="Scheduler"/> delegate scheduling the specified <see cref="Action"/> delegate.
        /// </value>
        public static Scheduler CustomScheduler
        {
            get { return s_defaultQueue; }
            set { s_defaultQueue = value; }
        }

        /// <summary>
        ///   Schedules the specified <see cref="Action"/> delegate on an execution context.
        /// </summary>
        /// <param name="action">
        ///   The <see cref="Action"/> delegate to schedule.
        /// </param>
        public static void Schedule(Action action)
        {
            Schedule(action, null);
        }

        /// <summary>
        ///   Schedules the specified <see cref="Action"/> delegate on an execution context.
        /// </summary>
        /// <param name="action">
        ///   The <see cref="Action"/> delegate to schedule.
        /// </param>
        /// <param name="context">
        ///   A reference to an optional synchronization context.
        /// </param>
        public static void Schedule(Action action, SynchronizationContext context)
        {
            ArgumentGuard.NotNull(action, nameof(action), false);
            // The sensitivity flag is not used here.
            var scheduler = QueryScheduler(context, out bool isContextSensitive);
            scheduler(action);
        }

        /// <summary>
        ///   Queries a scheduler delegate for the specified <see cref="SynchronizationContext"/>.
        /// </summary>
        /// <param name="context">
        ///   The <see cref="SynchronizationContext"/> instance for which the scheduler is requested.
        /// </param>
        /// <param name="isContextSensitive">
        ///   A value indicated whether the returned scheduler is based on the specified context or 
        ///   <c>false</c> if it is a globally shared scheduler.
        /// </param>
        /// <returns>
        ///   A <see cref="Scheduler"/> delegate scheduling an <see cref="Action"/> delegate.
        /// </returns>
        public static Scheduler QueryScheduler(SynchronizationContext context, out bool isContextSensitive)
        {
            isContextSensitive = false;
            // Read once into a local so the null check and the return see the same scheduler even
            // if another thread replaces it. A custom scheduler wins over any given context, and
            // the flag stays false.
            var queue = s_defaultQueue;
            if (queue != null)
                return queue;

            if (context != null)
            {
                isContextSensitive = true;
                // Post queues the action asynchronously on the given context rather than running
                // it inline.
                return new Scheduler((action) => context.Post(_ => action(), null));
            }

            // The Task from Task.Run is discarded, so an exception thrown by the action never
            // reaches the caller.
            return new Scheduler(action => Task.Run(action));
        }
    }
}
