using System;
using System.Threading;

namespace Opc.DaldaNix.Client {

    /// <summary>Represents a OPC Unified Architecture client.</summary>
    [CLSCompliant(false)]
    public class OpcClientApplication : OpcClientApplication<OpcClient> {

        /// <summary>Creates a new <see cref="OpcClientApplication"/> instance using given client.</summary>
        /// <param name="client">
        /// <para>The client.</para>
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="client"/> is <c>null</c>.</para>
        /// </exception>
        public OpcClientApplication(OpcClient client)
            : base(client) {
        }

        /// <summary>Creates a new <see cref="OpcClientApplication"/> instance using given server URI.</summary>
        /// <param name="serverUri">
        /// <para>The remote host URI.</para>
        /// </param>
        public OpcClientApplication(string serverUri)
            : this(new OpcClient(serverUri)) {
        }

        /// <summary>Creates a new <see cref="OpcClientApplication"/> instance using given server URI.</summary>
        /// <param name="serverUri">
        /// <para>The remote host URI.</para>
        /// </param>
        public OpcClientApplication(Uri serverUri)
            : this(new OpcClient(serverUri)) {
        }
    }

    /// <summary>Represents a OPC Unified Architecture client.</summary>
    /// <typeparam name="T">
    /// <para>Type of <see cref="OpcClient"/> object.</para>
    /// </typeparam>
    [CLSCompliant(false)]
    public class OpcClientApplication<T> : OpcApplication where T : OpcClient, new() {

        private T client;
        private ManualResetEvent exitEvent;

        /// <summary>Creates a new <see cref="OpcClientApplication&lt;T>"/> instance using the default client.</summary>
        public OpcClientApplication()
            : this(new T()) {
        }

        /// <summary>Creates a new <see cref="OpcClientApplication&lt;T>"/> instance using given client.</summary>
        /// <param name="client">
        /// <para>The client.</para>
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="client"/> is <c>null</c>.</para>
        /// </exception>
        public OpcClientApplication(T client) {
            // The client is checked here because every member below dereferences it unguarded.
            Guard.ThrowIfNullDeep(client, "client", false);

            this.client = client;

            // Starts unsignaled and, being manual-reset, stays signaled once set, so any later
            // wait returns immediately.
            exitEvent = new ManualResetEvent(false);
        }

        /// <summary>Gets the OPC client.</summary>
        public T Client => client;

        public override OpcApplicationConfiguration Configuration => ((OpcApplicationInstance<OpcTransport, OpcClientSecurity>)client).Configuration;

        /// <summary>
        /// Only a connected client is disconnected and reported; in any other state Exit raises no
        /// events and leaves the exit event unset.
        /// </summary>
        protected override void ExitCore() {
            if (client.State == OpcClientState.Connected) {
                OnExiting(EventArgs.Empty);

                client.Disconnect();

                // Only the non-interactive run blocks on this event; the interactive run returns
                // on its own after the key press.
                if (!Environment.UserInteractive) {
                    exitEvent.Set();
                }

                OnExited(EventArgs.Empty);
            }
        }

        /// <summary>
        /// A null section name falls back to the full name of T, so each client type reads its own
        /// section by default.
        /// </summary>
        protected override void LoadConfigurationCore(string configSectionName) {
            ((OpcApplicationInstance<OpcTransport, OpcClientSecurity>)client).Configuration = OpcApplicationConfiguration.LoadClientConfig(configSectionName ?? typeof(T).FullName);
        }

        protected override int RunCore() {
            // Connected and Connecting are rejected; any other state besides Disconnected or
            // Unknown skips connecting and just returns the exit code.
            switch (client.State) {
                case OpcClientState.Connected:
                case OpcClientState.Connecting:
                    throw new InvalidOperationException("The client is already in use.");
            }

            if (client.State == OpcClientState.Disconnected
                || client.State == OpcClientState.Unknown) {

                if (Environment.UserInteractive) {
                    Console.Write("Starting client...");
                }

                OnStarting(EventArgs.Empty);

                bool isConnected = true;
                Exception connectException = null;

                // A failed connect is caught so it can be reported interactively instead of ending
                // the host, and gives the exit code -1 when running non-interactively;
                // Started is raised only after a successful connect.
                try {
                    client.Connect();
                }
                catch (Exception ex) {
                    isConnected = false;
                    connectException = ex;
                }

                if (Environment.UserInteractive) {
                    if (isConnected) {
                        Console.WriteLine("done.");

                        OnStarted(EventArgs.Empty);
                    }
                    else {
                        Console.WriteLine("failed.");
                        Console.WriteLine(connectException.Message);
                    }

                    Console.Write("Press any key to continue...");

                    Console.ReadKey(true);

                    Console.WriteLine();

                    // After the key press the client is disconnected only if the connect
                    // succeeded, since ExitCore ignores other states.
                    Exit();
                }
                else
                if (isConnected) {
                    OnStarted(EventArgs.Empty);

                    // Blocks until ExitCore signals the event after disconnecting.
                    exitEvent.WaitOne();
                }
                else {
                    return -1;
                }
            }

            return Environment.ExitCode;
        }
    }
}
