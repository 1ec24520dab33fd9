using System;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents the configuration for an application and provides the implementation of the service.
    /// </summary>
    /// <typeparam name="T">The type of the server.</typeparam>
    [CLSCompliant(false)]
    public class OpcServerServiceApplication<T> : OpcApplication where T : OpcServerBase, new()
    {
        #region Private Fields

        private readonly T serverInstance;
        private readonly ServerHost<T> serviceHost;

        /// <summary>
        /// Set by RunCore and cleared by ExitCore, so it is non-null only while the server runs.
        /// </summary>
        private ServerRunner serviceRunner;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerServiceApplication{T}"/> class.
        /// </summary>
        public OpcServerServiceApplication() : this(new T())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerServiceApplication{T}"/> class.
        /// </summary>
        /// <param name="server">The instance of the server that will be associated with the application.</param>
        /// <exception cref="ArgumentNullException"><paramref name="server"/> is null.</exception>
        public OpcServerServiceApplication(T server)
        {
            ArgumentCheck.IsNotNull(server, nameof(server), false);

            this.serverInstance = server;
            this.serviceHost = new ServerHost<T>(this.serverInstance);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the configuration associated with the service.
        /// </summary>
        /// <remarks>
        /// If no configuration file is specified, the configuration is initialized to a minimal default. 
        /// If the application is not run as a service then an endpoint and the standard security policies are added to the configuration. 
        /// If this is the case, the derived class should update the configuration or create its endpoints before reconnecting to the server.
        /// </remarks>
        public override OpcApplicationConfiguration Configuration
        {
            get => this.serverInstance.Configuration;
        }

        /// <summary>
        /// Gets the underlying server instance.
        /// </summary>
        /// <value>
        /// The server instance.
        /// </value>
        public T Server
        {
            get => this.serverInstance;
        }

        #endregion

        #region Base Overrides

        /// <summary>
        /// Exits the application.
        /// </summary>
        protected override void ExitCore()
        {
            // Exiting and Exited are raised only when the server is in the Started state. In any
            // other state this does nothing.
            if (this.serverInstance.State == OpcServerState.Started)
            {
                this.OnExiting(EventArgs.Empty);

                if (this.serviceRunner != null)
                {
                    this.serviceRunner.Stop();
                    this.serviceRunner = null;
                }

                this.OnExited(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Loads the configuration of the server.
        /// </summary>
        /// <param name="configSectionName">The name of the section where additional configuration data is specified.</param>
        protected override void LoadConfigurationCore(string configSectionName)
        {
            // Without a section name, the full type name of T is used as the section name.
            this.serverInstance.Configuration = OpcApplicationConfiguration.LoadFromConfig(ApplicationType.Server, configSectionName ?? typeof(T).FullName);
        }

        /// <summary>
        /// Runs the application.
        /// </summary>
        /// <returns>0 if successful; otherwise an error code.</returns>
        protected override int RunCore()
        {
            var state = this.serverInstance.State;

            // Running again while starting or started is refused.
            if (state == OpcServerState.Started || state == OpcServerState.Starting)
            {
                throw new InvalidOperationException(ResourceStrings.Get(231852188));
            }

            // States other than Created and Stopped skip the start and only return the exit code.
            if (state == OpcServerState.Created || state == OpcServerState.Stopped)
            {
                this.OnStarting(EventArgs.Empty);

                // A console runner is used when a debugger is attached or a user session is
                // interactive. Otherwise the server runs as an operating-system service.
                if (Debugger.IsAttached || Environment.UserInteractive)
                {
                    this.serviceRunner = new ConsoleServerRunner(this.serviceHost);
                }
                else
                {
                    this.serviceRunner = new ServiceServerRunner(this.serviceHost);
                }

                // The handler is attached before Start so the Started notification cannot be
                // missed.
                this.serviceRunner.Started += this.OnServiceStarted;
                this.serviceRunner.Start();

                // Exit runs as soon as Start returns.
                this.Exit();
            }

            // This returns the process exit code, not a value computed here.
            return Environment.ExitCode;
        }

        #endregion

        #region Event Handlers

        private void OnServiceStarted(object sender, EventArgs e)
        {
            // The handler detaches itself, so Started is raised once for each run.
            this.serviceRunner.Started -= this.OnServiceStarted;
            this.OnStarted(e);
        }

        #endregion
    }
}
