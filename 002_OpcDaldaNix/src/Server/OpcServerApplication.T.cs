using System;
using System.Threading;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents base class for an OPC server application.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcServerApplication<T> : OpcApplication
        where T : OpcServerBase, new()
    {
        /// <summary>
        /// Signalled only by ExitCore when the host is not interactive, it releases the thread
        /// blocked in RunCore. It is never reset, so once set a later non-interactive run returns
        /// at once.
        /// </summary>
        private readonly ManualResetEvent exitEvent;
        private T serverInstance;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerApplication{T}"/> class
        /// using the default server as the hosting endpoint.
        /// </summary>
        public OpcServerApplication()
            : this(new T())
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerApplication{T}"/> class
        /// using the specified server as the hosting endpoint.
        /// </summary>
        /// <param name="server">The object that derives from <see cref="OpcServerBase"/>
        /// and which hosts the endpoint of the OPC server application and which will be running.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="server"/> is <see langword="null"/>.</para>
        /// </exception>
        public OpcServerApplication(T server)
        {
            // Rejects a null server before it is stored, because Configuration, Server, RunCore
            // and ExitCore all dereference it without checking.
            ArgumentValidator.CanNullOrDefault(server, nameof(server), false);

            serverInstance = server;
            exitEvent = new ManualResetEvent(false);
        }

        /// <summary>
        /// Gets the configuration that determines how the OPC server application is configured
        /// and how it behaves.
        /// </summary>
        /// <returns>
        /// An <see cref="OpcApplicationConfiguration"/> object containing all of the
        /// configuration values used to configure the OPC server application.
        /// </returns>
        public override OpcApplicationConfiguration Configuration => serverInstance.Configuration;

        /// <summary>
        /// Gets the underlying OPC server hosting the endpoint of the OPC server application
        /// that will be started.
        /// </summary>
        /// <returns>
        /// The <typeparamref name="T"/> object that hosts the endpoint of the OPC server application
        /// and which will be running.
        /// </returns>
        public T Server => serverInstance;

        /// <summary>
        /// When overridden in a derived class, you can exit the executing OPC server application.
        /// </summary>
        protected override void ExitCore()
        {
            // Only a started server is stopped. In any other state the exit events are not raised
            // and the wait handle is not set, so a thread blocked in RunCore stays blocked.
            if (serverInstance.State == OpcServerState.Started)
            {
                OnExiting(EventArgs.Empty);
                serverInstance.Stop();

                // Interrupts Run->WaitHandle.WaitOne now.
                if (!Environment.UserInteractive)
                {
                    // We just wake running thread.
                    exitEvent.Set();
                }

                OnExited(EventArgs.Empty);
            }
        }

        /// <summary>
        /// When overridden in a derived class, you can load the configuration from another config path,
        /// a common connection string key-name or any other means.
        /// </summary>
        /// <param name="configSectionName">The configuration section name.</param>
        protected override void LoadConfigurationCore(string configSectionName)
        {
            // With no section name, the server type's full name is used as the section key, so
            // each server type reads its own section by default.
            serverInstance.Configuration = OpcApplicationConfiguration.LoadFromConfig(
                Ua.ApplicationType.Server, configSectionName ?? typeof(T).FullName);
        }

        /// <summary>
        /// When overridden in a derived class, you can run the OPC server application.
        /// </summary>
        /// <returns>0 (zero) if successful, otherwise -1.</returns>
        protected override int RunCore()
        {
            OpcServerState serverState = serverInstance.State;

            // Calling run again while the server is starting or started is an error, not a no-op.
            // Suspended and other states fall through and return without starting anything.
            if (serverState == OpcServerState.Started ||
                serverState == OpcServerState.Starting)
            {
                throw new InvalidOperationException(Resources.ServerOperationNotStopped);
            }

            if (serverState == OpcServerState.Created ||
                serverState == OpcServerState.Stopped)
            {
                if (Environment.UserInteractive)
                {
                    Console.Write(Resources.ServerStarting);
                }

                // The application's starting event is raised before Start, so handlers run even if
                // the start then fails. Started is raised only after a successful start.
                OnStarting(EventArgs.Empty);

                bool startSuccessful = true;
                Exception startException = null;

                // Start failures are captured rather than thrown. In interactive mode the message
                // is printed, and in service mode the method returns without blocking.
                try
                {
                    serverInstance.Start();
                }
                catch (Exception e)
                {
                    startSuccessful = false;
                    startException = e;
                }

                if (Environment.UserInteractive)
                {
                    if (startSuccessful)
                    {
                        Console.WriteLine(Resources.ServerStarted);
                        OnStarted(EventArgs.Empty);
                    }
                    else
                    {
                        Console.WriteLine(Resources.ServerStartFailed);
                        Console.WriteLine(startException.Message);
                    }

                    Console.Write(Resources.ServerHostingContinue);
                    // In interactive mode, hosting lasts until a key is pressed and then the
                    // application exits. It never waits on the exit event.
                    Console.ReadKey(true);
                    Console.WriteLine();

                    Exit();
                }
                else if (startSuccessful)
                {
                    OnStarted(EventArgs.Empty);
                    // Blocks the service thread until ExitCore sets the event after stopping the
                    // server.
                    exitEvent.WaitOne();
                }
                else
                {
                    return -1;
                }
            }

            // Except for a failed start in service mode, the result comes from Environment.ExitCode
            // and is not derived from whether the start succeeded.
            return Environment.ExitCode;
        }
    }
}
