using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides an implementation of encapsulating a single-threaded application.
    /// </summary>
    public abstract class OpcApplication : IOpcApplication, IDisposable
    {
        /// <summary>
        /// Registry of one application per managed thread id. WeakReference lets an abandoned
        /// instance be collected, and a dead entry no longer blocks a new instance on that thread.
        /// Every access to the dictionary locks it, since applications on other threads register,
        /// look up and remove their entries in it at the same time.
        /// </summary>
        private static Dictionary<int, WeakReference> Application = new Dictionary<int, WeakReference>();

        /// <summary>
        /// Stays null when there is no entry assembly, in which case the product properties fall
        /// back to null, or version 1.0.
        /// </summary>
        private AssemblyInfo productQ;
        private bool isExited;

        private EventHandler exited;
        private EventHandler exiting;
        private EventHandler started;
        private EventHandler starting;


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcApplication"/> class.
        /// </summary>
        protected OpcApplication()
        {
            var threadCur = Thread.CurrentThread;
            var threadId = threadCur.ManagedThreadId;

            // Only one live application is allowed per thread. A collected or exited predecessor
            // does not count, and its entry is overwritten.
            lock (Application)
            {
                if (Application.TryGetValue(threadId, out var weak) && weak.Target != null)
                {
                    throw new InvalidOperationException(ResourceStringCache.Lookup(414791992));
                }
            
                // Registration happens in the base constructor, so it takes place before any derived
                // constructor body runs.
                Application[threadId] = new WeakReference(this);
            }

            var assemblyEntry = Assembly.GetEntryAssembly();
            if (assemblyEntry != null)
            {
                // try to initialize the application properties with the informational
                // assembly information ...

                productQ = new AssemblyInfo(assemblyEntry);
            }
        }

        /// <summary>
        /// Occurs when the <see cref="OpcApplication"/> exited.
        /// </summary>
        public event EventHandler Exited
        {
            add
            {
                // Lock-free subscription: the CompareExchange is retried until no concurrent
                // change happened between the read and the swap, so no handler is lost. The other
                // three events use the same pattern.
                EventHandler eventPrev = exited;
                EventHandler eventWish;
                EventHandler eventNew;
                do
                {
                    eventWish = eventPrev;
                    eventNew = (EventHandler)Delegate.Combine(eventWish, value);
                    eventPrev = Interlocked.CompareExchange(ref exited, eventNew, eventWish);
                }
                while (eventPrev != eventWish);
            }
            remove
            {
                EventHandler eventPrev = exited;
                EventHandler eventWish;
                EventHandler eventNew;
                do
                {
                    eventWish = eventPrev;
                    eventNew = (EventHandler)Delegate.Remove(eventWish, value);
                    eventPrev = Interlocked.CompareExchange(ref exited, eventNew, eventWish);
                }
                while (eventPrev != eventWish);
            }
        }

        /// <summary>
        /// Occurs when the <see cref="OpcApplication"/> exiting.
        /// </summary>
        public event EventHandler Exiting
        {
            add
            {
                EventHandler eventPrev = exiting;
                EventHandler eventWish;
                EventHandler eventNew;
                do
                {
                    eventWish = eventPrev;
                    eventNew = (EventHandler)Delegate.Combine(eventWish, value);
                    eventPrev = Interlocked.CompareExchange(ref exiting, eventNew, eventWish);
                }
                while (eventPrev != eventWish);
            }
            remove
            {
                EventHandler eventPrev = exiting;
                EventHandler eventWish;
                EventHandler eventNew;
                do
                {
                    eventWish = eventPrev;
                    eventNew = (EventHandler)Delegate.Remove(eventWish, value);
                    eventPrev = Interlocked.CompareExchange(ref exiting, eventNew, eventWish);
                }
                while (eventPrev != eventWish);
            }
        }

        /// <summary>
        /// Occurs when the <see cref="OpcApplication"/> started.
        /// </summary>
        public event EventHandler Started
        {
            add
            {
                EventHandler eventPrev = started;
                EventHandler eventWish;
                EventHandler eventNew;
                do
                {
                    eventWish = eventPrev;
                    eventNew = (EventHandler)Delegate.Combine(eventWish, value);
                    eventPrev = Interlocked.CompareExchange(ref started, eventNew, eventWish);
                }
                while (eventPrev != eventWish);
            }
            remove
            {
                EventHandler eventPrev = started;
                EventHandler eventWish;
                EventHandler eventNew;
                do
                {
                    eventWish = eventPrev;
                    eventNew = (EventHandler)Delegate.Remove(eventWish, value);
                    eventPrev = Interlocked.CompareExchange(ref started, eventNew, eventWish);
                }
                while (eventPrev != eventWish);
            }
        }

        /// <summary>
        /// Occurs when the <see cref="OpcApplication"/> starting.
        /// </summary>
        public event EventHandler Starting
        {
            add
            {
                EventHandler eventPrev = starting;
                EventHandler eventWish;
                EventHandler eventNew;
                do
                {
                    eventWish = eventPrev;
                    eventNew = (EventHandler)Delegate.Combine(eventWish, value);
                    eventPrev = Interlocked.CompareExchange(ref starting, eventNew, eventWish);
                }
                while (eventPrev != eventWish);
            }
            remove
            {
                EventHandler eventPrev = starting;
                EventHandler eventWish;
                EventHandler eventNew;
                do
                {
                    eventWish = eventPrev;
                    eventNew = (EventHandler)Delegate.Remove(eventWish, value);
                    eventPrev = Interlocked.CompareExchange(ref starting, eventNew, eventWish);
                }
                while (eventPrev != eventWish);
            }
        }


        /// <summary>
        /// Gets the <see cref="OpcApplicationConfiguration"/> running this application.
        /// </summary>
        [CLSCompliant(false)]
        public virtual OpcApplicationConfiguration Configuration
        {
            // Derived classes must override this; the base throws on any access.
            get { throw new NotSupportedException(); }
        }


        /// <summary>
        /// Gets the product's company name.
        /// </summary>
        public virtual string ProductCompany
        {
            get { return this.productQ?.b(); }
        }


        /// <summary>
        /// Gets the product name.
        /// </summary>
        public virtual string ProductName
        {
            get { return this.productQ?.g(); }
        }


        /// <summary>
        /// Gets the product version.
        /// </summary>
        public virtual Version ProductVersion
        {
            // Falls back to version 1.0 when there is no entry assembly information.
            get { return this.productQ == null ? new Version(1, 0) : this.productQ.eqe(); }
        }


        /// <summary>
        /// Gets the company name of the application running in the context of the current thread.
        /// </summary>
        public static string Company
        {
            get { return Current?.ProductCompany; }
        }
      

        /// <summary>
        /// Gets the application running in the context of the current thread.
        /// </summary>
        public static OpcApplication Current
        {
            get
            {
                var threadCur = Thread.CurrentThread;
                var threadId = threadCur.ManagedThreadId;

                // Returns null both when nothing is registered for this thread and when the
                // registered instance has been collected.
                lock (Application)
                {
                    if (Application.TryGetValue(threadId, out var weak))
                    {
                        return (OpcApplication)weak.Target;
                    }
                }

                return null;
            }
        }


        /// <summary>
        /// Gets the product name of the application running in the context of the current thread.
        /// </summary>
        public static string Name
        {
            get { return Current?.ProductName; }
        }


        /// <summary>
        /// Gets the product version of the application running in the context of the current thread.
        /// </summary>
        public static Version Version
        {
            get { return Current?.ProductVersion; }
        }


        /// <summary>
        /// Releases all resources used by the current instance of the <see cref="OpcApplication"/>
        /// class.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Cancels the current application running in this instance.
        /// </summary>
        public void Exit()
        {
            // ExitCore runs first. Only the calling thread's entry is removed, and only when it
            // points to this instance, so calling from another thread leaves the registration in
            // place.
            ExitCore();

            var threadCur = Thread.CurrentThread;
            var threadId = threadCur.ManagedThreadId;

            lock (Application)
            {
                if (Application.TryGetValue(threadId, out var weak) && weak.Target == this)
                {
                    Application.Remove(threadId);
                }
            }

            // Once set, Run throws, so an instance cannot be run again after Exit or Dispose.
            isExited = true;
        }


        /// <summary>
        /// Loads the <see cref="OpcApplicationConfiguration"/> settings for this instance.
        /// </summary>
        public void LoadConfiguration()
        {
            LoadConfiguration(null);
        }


        /// <summary>
        /// Loads the <see cref="OpcApplicationConfiguration"/> settings for this instance with
        /// the specified section name..
        /// </summary>
        /// <param name="configSectionName">
        /// An <see cref="OpcApplicationConfiguration"/> configuration section name.
        /// </param>
        public void LoadConfiguration(string configSectionName)
        {
            LoadConfigurationCore(configSectionName);
        }


        /// <summary>
        /// Run the current application started with parameters of the current operating
        /// system process.
        /// </summary>
        public void Run()
        {
            if (isExited)
            {
                throw new InvalidOperationException(ResourceStringCache.Lookup(414791877));
            }

            BeforeRun();
            // RunCore's return value becomes the process exit code. AfterRun is skipped if RunCore
            // throws.
            Environment.ExitCode = RunCore();
            AfterRun();
        }


        /// <summary>
        /// Performs additional steps after the application running in
        /// the <see cref="Run"/> method has finished..
        /// </summary>
        protected virtual void AfterRun()
        {
        }


        /// <summary>
        /// When overridden in derived classes performs additional steps
        /// once the application has started.
        /// </summary>
        protected virtual void BeforeRun()
        {
        }


        /// <summary>
        /// Releases resources used by the current instance of the <see cref="OpcApplication"/>
        /// class.
        /// </summary>
        /// <param name="disposing">
        /// Indicates whether the events of the current object should be released or not.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Only explicit disposal calls Exit; there is no cleanup on the finaliser path.
            if (disposing)
            {
                Exit();
            }
        }


        /// <summary>
        /// When overridden in derived classes cancels the current application running in
        /// this instance.
        /// </summary>
        protected virtual void ExitCore()
        {
        }


        /// <summary>
        /// Raises the <see cref="Exited" /> event of the current <see cref="OpcApplication"/>.
        /// </summary>
        /// <param name="e">
        /// A <see cref="EventArgs" /> that contains the event data.
        /// </param>
        protected virtual void OnExited(EventArgs e)
        {
            exited?.Invoke(this, e);
        }


        /// <summary>
        /// Raises the <see cref="Exiting" /> event of the current <see cref="OpcApplication"/>.
        /// </summary>
        /// <param name="e">
        /// A <see cref="EventArgs" /> that contains the event data.
        /// </param>
        protected virtual void OnExiting(EventArgs e)
        {
            exiting?.Invoke(this, e);
        }


        /// <summary>
        /// Raises the <see cref="Started" /> event of the current
        /// <see cref="OpcApplication"/>.
        /// </summary>
        /// <param name="e">
        /// A <see cref="EventArgs" /> that contains the event data.
        /// </param>
        protected virtual void OnStarted(EventArgs e)
        {
            started?.Invoke(this, e);
        }


        /// <summary>
        /// Raises the <see cref="Starting" /> event of the current
        /// <see cref="OpcApplication"/>.
        /// </summary>
        /// <param name="e">
        /// A <see cref="EventArgs" /> that contains the event data.
        /// </param>
        protected virtual void OnStarting(EventArgs e)
        {
            starting?.Invoke(this, e);
        }


        /// <summary>
        /// After overridden in derived classes loads the <see cref="OpcApplicationConfiguration"/>
        /// settings for this instance..
        /// </summary>
        /// <param name="configSectionName">
        /// An <see cref="OpcApplicationConfiguration"/> configuration section name.
        /// </param>
        protected abstract void LoadConfigurationCore(string configSectionName);


        /// <summary>
        /// When overridden in derived classes performs the additional steps of the running
        /// in the <see cref="Run"/> method.
        /// </summary>
        /// <returns>
        /// The process exit code to return to the operating system or zero in any other case.
        /// </returns>
        protected abstract int RunCore();
    }
}
