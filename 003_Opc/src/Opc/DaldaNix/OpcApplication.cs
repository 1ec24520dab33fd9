using System;
using System.Collections.Generic;
using System.Reflection;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Wraps .NET application specific method and provides product specific
    /// information about the client process.
    /// </summary>
    public abstract class OpcApplication :
        IOpcApplication, IDisposable
    {
        private readonly ApplicationAssemblyInfo _entry;
        private bool _exited;

        private EventHandler _applicationExited;
        private EventHandler _applicationExiting;
        private EventHandler _applicationStarted;
        private EventHandler _applicationStarting;

        protected abstract void LoadConfigurationCore(string configSectionName);

        protected abstract int RunCore();

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcApplication"/> class.
        /// </summary>
        protected OpcApplication()
        {
            // get/set the current application instance
            // stored in the current thread context
            int tmpManagedThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

            // Only a live instance blocks a new one; an entry whose target has been collected is
            // overwritten.
            lock (s_applications)
            {
                if (s_applications.TryGetValue(tmpManagedThreadId, out var applicationReference) && applicationReference.Target != null)
                    throw new InvalidOperationException("Only one application instance per thread is supported.");

                // Held weakly so this registry alone does not keep an application alive.
                s_applications[tmpManagedThreadId] = new WeakReference(this);
            }

            // obtain the application information from the entry assembly
            Assembly entryAssembly = Assembly.GetEntryAssembly();

            // GetEntryAssembly can return null, for example under some hosts; the product
            // properties then fall back to null or version 1.0.
            if (entryAssembly != null)
                _entry = new ApplicationAssemblyInfo(entryAssembly);
        }

        /// <summary>
        /// A collection of registered application instance weak references mapped
        /// to a managed thread identifier for which it was registered.
        /// </summary>
        private static Dictionary<int, WeakReference> s_applications =
            new Dictionary<int, WeakReference>();
        #region Public Static Properties 

        /// <summary>
        /// Gets the name of the application's product company.
        /// </summary>
        /// <value>
        /// The name of the company that markets the product contained in the
        /// current application assembly.
        /// </value>
        public static  string Company =>
            Current?.ProductCompany;

        /// <summary>
        /// Gets the current application instance in the current thread context.
        /// </summary>
        /// <value>
        /// An <see cref="OpcApplication"/> object; otherwise, <c>null</c> if the
        /// current application instance was not initialized when the method was
        /// previously called.
        /// </value>
        public static OpcApplication Current
        {
            get
            {
                int tmpManagedThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

                // Returns null when the weak target has been collected, even though the entry
                // still exists.
                lock (s_applications)
                {
                    if (s_applications.TryGetValue(tmpManagedThreadId, out var applicationReference))
                        return ((OpcApplication)applicationReference.Target);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the name of the application's product.
        /// </summary>
        /// <value>
        /// The name given as the assembly name of the application's assembly.
        /// </value>
        public static string Name =>
            Current?.ProductName;

        /// <summary>
        /// Gets the product version of the application.
        /// </summary>
        /// <value>
        /// The version given in the .NET product assembly.
        /// </value>
        public static Version Version =>
            Current?.ProductVersion;
        #endregion 

        #region Events 

        /// <summary>
        /// Occurs after the process has shut down.
        /// </summary>
        public event EventHandler Exited
        {
            // A lock-free compare-and-swap loop: it retries until no concurrent subscriber changed
            // the delegate in between.
            add { EventHandler h2, h1 = _applicationExited; do { h2 = h1;
                h1 = System.Threading.Interlocked.CompareExchange(ref _applicationExited, h2 + value, h1); 
            } while (h1 != h2); }
            remove { EventHandler h2, h1 = _applicationExited; do { h2 = h1; h1 =
                System.Threading.Interlocked.CompareExchange(ref _applicationExited, h2 - value, h1); 
            } while (h1 != h2); }
        }

        public event EventHandler Exiting
        {
            add { EventHandler h2, h1 = _applicationExiting; do { h2 = h1;
                h1 = System.Threading.Interlocked.CompareExchange(ref _applicationExiting, h2 + value, h1);
            } while (h1 != h2); }
            remove { EventHandler h2, h1 = _applicationExiting; do { h2 = h1; h1 = 
                System.Threading.Interlocked.CompareExchange(ref _applicationExiting, h2 - value, h1);
            } while (h1 != h2); }
        }

        /// <summary>
        /// Occurs after the process has started.
        /// </summary>
        public event EventHandler Started
        {
            add { EventHandler h2, h1 = _applicationStarted; do { h2 = h1;
                h1 = System.Threading.Interlocked.CompareExchange(ref _applicationStarted, h2 + value, h1); 
            } while (h1 != h2); }
            remove { EventHandler h2, h1 = _applicationStarted; do { h2 = h1; h1 =
                System.Threading.Interlocked.CompareExchange(ref _applicationStarted, h2 - value, h1); } 
            while (h1 != h2); }
        }

        public event EventHandler Starting
        {
            add { EventHandler h2, h1 = _applicationStarting; do { h2 = h1;
                h1 = System.Threading.Interlocked.CompareExchange(ref _applicationStarting, h2 + value, h1); 
            } while (h1 != h2); }
            remove { EventHandler h2, h1 = _applicationStarting; do { h2 = h1; 
                h1 = System.Threading.Interlocked.CompareExchange(ref _applicationStarting, h2 - value, h1); 
            } while (h1 != h2); }
        }
        #endregion 

        #region Public Properties 
        /// <summary>
        /// Gets the configuration for the current application process.
        /// </summary>
        /// <value>
        /// The configuration of the current process; otherwise, a
        /// <see cref="NotSupportedException"/> exception is thrown if the
        /// property is called but not overridden.
        /// </value>
        [CLSCompliant(false)]
        public virtual OpcApplicationConfiguration Configuration
        {
            // Throws unless a derived class overrides it.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Gets the name of the application's product company.
        /// </summary>
        /// <value>
        /// The name of the company that the product contained in the current application
        /// assembly markets; otherwise, <c>null</c> if the application assembly provides
        /// no company attribute.
        /// </value>
        public virtual string ProductCompany =>
            _entry?.GetCompany();

        /// <summary>
        /// Gets the name of the application's product.
        /// </summary>
        /// <value>
        /// The name given as the assembly name of the application's assembly.
        /// </value>
        public virtual string ProductName =>
            _entry?.GetName();

        /// <summary>
        /// Gets the product version of the application's product.
        /// </summary>
        /// <value>
        /// The version given in the product assembly of the application; otherwise,
        /// a version of <c>1.0</c> if no entry assembly is available.
        /// </value>
        public virtual Version ProductVersion =>
            _entry == null ? new Version(1, 0) : _entry.GetVersion();
        #endregion 

        #region Methods

        /// <summary>
        /// Disposes the application object associated with this instance
        /// and frees any resources associated with it.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Shuts the application down after it finishes its current
        /// request. Afterwards, it is not possible to start any non-terminated
        /// requests.
        /// </summary>
        public void Exit()
        {
            // ExitCore runs before deregistration, so Current still resolves to this instance
            // while it runs.
            ExitCore();

            int tmpManagedThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

            lock (s_applications)
            {
                if (s_applications.TryGetValue(tmpManagedThreadId, out var applicationReference))
                {
                    // Removes the entry only if it still refers to this instance, so calling Exit from
                    // another thread leaves that thread's application registered.
                    if (applicationReference.Target == this)
                        s_applications.Remove(tmpManagedThreadId);
                }
            }

            // After this point Run always throws; Exit itself can be called again without error.
            _exited = true;
        }

        /// <summary>
        /// Loads the client configuration of the current application.
        /// </summary>
        public void LoadConfiguration() =>
            LoadConfiguration(null);

        /// <summary>
        /// Loads the client configuration of the current application from
        /// the given configuration section within the configuration file
        /// of the application.
        /// </summary>
        /// <param name="configSectionName">
        /// The name of the configuration section that stores the client
        /// configuration of the current application; otherwise, <c>null</c>
        /// or <see cref="string.Empty"/> means the method should load the
        /// default configuration section.
        /// </param>
        public void LoadConfiguration(string configSectionName) =>
            LoadConfigurationCore(configSectionName);

        /// <summary>
        /// Runs the current application.
        /// </summary>
        public void Run()
        {
            // Prevents restarting once Exit or Dispose has run.
            if (_exited)
                throw new InvalidOperationException("The application has been exited.");

            BeforeRun();

            // The process exit code comes from RunCore; if RunCore throws, AfterRun is skipped.
            Environment.ExitCode =
                RunCore();

            AfterRun();
        }

        /// <summary>
        /// When implemented in a derived class, performs actions after
        /// the application has finished running.
        /// </summary>
        protected virtual void AfterRun() { }

        /// <summary>
        /// When implemented in a derived class, performs actions before
        /// the application runs.
        /// </summary>
        protected virtual void BeforeRun() { }

        /// <summary>
        /// When implemented in a derived class, releases the resources
        /// used by the current application object.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Only disposal via Dispose() exits; there is no finalizer that calls it.
            if (disposing)
                Exit();
        }

        /// <summary>
        /// When overridden in a derived class, shuts the application
        /// down after it finishes its current request.
        /// </summary>
        protected virtual void ExitCore() { }

        /// <summary>
        /// Raises the <see cref="Exited"/> event.
        /// </summary>
        /// <param name="e">
        /// An <see cref="EventArgs"/> object that provides the event data.
        /// </param>
        protected virtual void OnExited(EventArgs e) =>
            _applicationExited?.Invoke(this, e);

        /// <summary>
        /// Raises the <see cref="Exiting"/> event.
        /// </summary>
        /// <param name="e">
        /// An <see cref="EventArgs"/> object that provides the event data.
        /// </param>
        protected virtual void OnExiting(EventArgs e) =>
            _applicationExiting?.Invoke(this, e);

        /// <summary>
        /// Raises the <see cref="Started"/> event.
        /// </summary>
        /// <param name="e">
        /// An <see cref="EventArgs"/> object that provides the event data.
        /// </param>
        protected virtual void OnStarted(EventArgs e) =>
            _applicationStarted?.Invoke(this, e);

        /// <summary>
        /// Raises the <see cref="Starting"/> event.
        /// </summary>
        /// <param name="e">
        /// An <see cref="EventArgs"/> object that provides the event data.
        /// </param>
        protected virtual void OnStarting(EventArgs e) =>
            _applicationStarting?.Invoke(this, e);
        #endregion
    }
}
