using System;
using System.Linq;
using System.Threading;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides access to an application which is used for reading and writing data
    /// to a remote OPC UA server.
    /// </summary>
    /// <typeparam name="T">The type of OPC UA client.</typeparam>
    [CLSCompliant(false)]
    public class OpcClientApplication<T> : OpcApplication where T : OpcClient, new()
    {
        #region Private Fields

        private T client;
        private ManualResetEvent exitEvent;

        #endregion
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClientApplication{T}"/> class.
        /// </summary>
        public OpcClientApplication()
            : this(new T())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClientApplication{T}"/> class.
        /// </summary>
        /// <param name="client">
        /// The OPC UA client.
        /// </param>
        public OpcClientApplication(T client)
        {
            ArgumentGuard.NotNull(client, StringResources.Lookup(414793974), false);

            this.client = client;
            this.exitEvent = new ManualResetEvent(false);
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the OPC UA client.
        /// </summary>
        public T Client => this.client;

        /// <summary>
        /// Gets the application configuration.
        /// </summary>
        public override OpcApplicationConfiguration Configuration => this.client.Configuration;
        
        #endregion
        #region Protected Methods

        /// <summary>
        /// Exits the application.
        /// </summary>
        protected override void ExitCore()
        {
            if (this.client.State == OpcClientState.Connected)
            {
                this.OnExiting(EventArgs.Empty);

                this.client.Disconnect();

                if (!Environment.UserInteractive)
                    this.exitEvent.Set();

                this.OnExited(EventArgs.Empty);
            }
            else if (!Environment.UserInteractive)
            {
                this.exitEvent.Set();
            }
        }

        /// <summary>
        /// Loads the client configuration.
        /// </summary>
        /// <param name="configSectionName">
        /// The name of the configuration section to be loaded.
        /// </param>
        protected override void LoadConfigurationCore(string configSectionName)
        {
            this.client.Configuration =
                OpcApplicationConfiguration.LoadClientConfig(configSectionName ?? typeof(T).FullName);
        }

        /// <summary>
        /// Starts the application and processes all the interaction with the user.
        /// </summary>
        /// <returns>
        /// The exit code of the application.
        /// </returns>
        protected override int RunCore()
        {
            var state = this.client.State;

            if (state == OpcClientState.Connected || state == OpcClientState.Connecting)
                throw new InvalidOperationException(StringResources.Lookup(414794392));

            if (state == OpcClientState.Disconnected || state == OpcClientState.Created)
            {
                if (Environment.UserInteractive)
                    Console.Write(StringResources.Lookup(414794428));

                this.OnStarting(EventArgs.Empty);

                Exception exception = null;
                bool cont = true;

                try
                {
                    this.client.Connect();
                }
                catch (Exception e)
                {
                    cont = false;
                    exception = e;
                }

                if (Environment.UserInteractive)
                {
                    if (cont)
                    {
                        Console.WriteLine(StringResources.Lookup(414794405));
                        this.OnStarted(EventArgs.Empty);
                    }
                    else
                    {
                        Console.WriteLine(StringResources.Lookup(414794321));

                        Console.WriteLine(exception.Message);
                    }

                    Console.Write(StringResources.Lookup(414794307));

                    Console.ReadKey(true);
                    Console.WriteLine();

                    this.Exit();
                }
                else
                {
                    if (cont)
                    {
                        this.OnStarted(EventArgs.Empty);
                        this.exitEvent.WaitOne();
                    }
                    else
                    {
                        return -1;
                    }
                }
            }


            return Environment.ExitCode;
        }

        #endregion
    }
}
