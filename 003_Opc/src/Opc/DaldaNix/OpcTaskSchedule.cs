using System;
using System.Threading;
using System.Threading.Tasks;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides static methods to schedule tasks in a various scenarios. This class cannot be inherited.
    /// </summary>
    public static class OpcTaskSchedule
    {
        /// <summary>
        /// The custom scheduler.
        /// </summary>
        private static volatile Scheduler _customScheduler;

        /// <summary>
        /// Defines a scheduler to perform actions in a task scheduler.
        /// </summary>
        /// <param name="action">An action to perform in task scheduler.</param>
        public delegate void Scheduler(Action action);

        /// <summary>
        /// Gets the default scheduler.
        /// </summary>
        [Obsolete("Use CustomScheduler instead.")]
        public static Scheduler DefaultScheduler
        {
            // Without a custom scheduler a new pool-based scheduler is returned; it is not stored.
            get { return CustomScheduler ?? new Scheduler(action => Task.Run(action)); }
            set { CustomScheduler = value; }
        }

        /// <summary>
        /// Gets or sets a custom task scheduling delegate.
        /// </summary>
        public static Scheduler CustomScheduler
        {
            get { return _customScheduler; }
            set { _customScheduler = value; }
        }

        /// <summary>
        /// Schedules a specified action to be performed by a task scheduler.
        /// </summary>
        /// <param name="action">An action to perform later within a task scheduler.</param>
        /// <exception cref="ArgumentNullException"><paramref name="action" /> is <see langword="null" />.</exception>
        public static void Schedule(Action action)
        {
            Schedule(action, null);
        }

        /// <summary>
        /// Schedules a specified action to be performed by a task scheduler.
        /// </summary>
        /// <param name="action">An action to perform later within a task scheduler.</param>
        /// <param name="context">A synchrnonization context that can be used to handle an action.</param>
        /// <exception cref="ArgumentNullException"><paramref name="action" /> is <see langword="null" />.</exception>
        public static void Schedule(Action action, SynchronizationContext context)
        {
            Guard.ThrowIfNullDeep(action, nameof(action), false);

            // The out value is not needed here, only the chosen scheduler.
            QueryScheduler(context, out _)(action);
        }

        /// <summary>
        /// Queries a sheduler that can be used to handle scheduled actions.
        /// </summary>
        /// <param name="context">A synchrnonization context that can be used to handle an action.</param>
        /// <param name="isContextSensitive">Determines whether the returned sheduler is context-sensitive.</param>
        public static Scheduler QueryScheduler(SynchronizationContext context, out bool isContextSensitive)
        {
            isContextSensitive = false;

            // Read once into a local so a concurrent change cannot set it to null between the
            // check and the return.
            var scheduler = _customScheduler;
            // A custom scheduler always wins, even over a given context, and is reported as not
            // context-sensitive.
            if (scheduler != null) return scheduler;

            if (context != null)
            {
                isContextSensitive = true;
                // Post runs the action asynchronously on the context, for example a UI thread.
                return new Scheduler(action => context.Post(args => action(), null));
            }

            // Without a custom scheduler or context the action runs on the thread pool.
            return new Scheduler(action => Task.Run(action));
        }
    }
}
