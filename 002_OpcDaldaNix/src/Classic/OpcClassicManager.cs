using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using Opc.Ua;
using Opc.Ua.Com;
using Opc.DaldaNix.Server.Classic;

namespace Opc.DaldaNix.Classic
{
    /// <summary>
    ///     The manager utility class for using the OPC Wrapper.
    /// </summary>
    internal static class OpcClassicManager
    {
        /// <summary>
        /// Prefix for every trace line written by this class, so its messages can be filtered in
        /// the trace output.
        /// </summary>
        private const String TracePrefix = "[" + nameof(OpcClassicManager) + "]";
        
        /// <summary>
        /// HRESULT a COM call raises when the RPC server is unavailable. The monitoring loop treats
        /// only this code as the wrapped server having gone down.
        /// </summary>
        private const int hResultRpcServerNotAvailable = unchecked((int)0x800706BA);

        /// <summary>
        /// Starts the wrapper server before the wrapper object exists. The wrapper takes ownership
        /// of the returned stop action, so disposing the wrapper stops the server and disposes it.
        /// A failed start surfaces as an OpcException with BadNoCommunication.
        /// </summary>
        internal static OpcClassicWrapper CreateWrapper(OpcClassicWrapperSetup setup)
        {
            Uri address = setup.Address;
            (var wrapperServer, Action stopWrapperServerAction) = CreateAndStartWrapperServer(setup);
            
            var wrapper = new OpcClassicWrapper(address, stopWrapperServerAction);
            // register event that is invoked when an exception occurs in the OPC wrapper server
            // must be registered, in the case that the exception is unhandled there will be an immediate application shutdown
            wrapperServer.ExceptionCallback = wrapper.RaiseException;

            return wrapper;
        }

        
        /// <summary>
        /// Returns the started server together with the action that ends it. Without break
        /// monitoring, the action stops and disposes the server directly. With break monitoring, it
        /// signals the monitoring thread, and that thread shuts down and disposes the server on
        /// exit. The closures keep using the server after that point, which is why the
        /// disposed-closure warning is suppressed.
        /// </summary>
        [SuppressMessage("ReSharper", "AccessToDisposedClosure")]
        // ReSharper disable once CognitiveComplexity
        static (OpcClassicWrapperServer, Action) CreateAndStartWrapperServer(
            OpcClassicWrapperSetup setup)
        {
            var server = OpcClassicWrapperServer.Create(setup);


            try
            {
                // certificate creation must happen before server start
                if (server.Certificate == null)
                    server.Certificate = OpcCertificateManager.CreateCertificate(server);

                // security must be initialized before server start
                InitializeSecurity(setup);

                server.Start();
            }
            catch (Exception e)
            {
                // A failure in certificate creation, security setup or start all end up here, with
                // the original exception kept as the inner exception.
                throw new OpcException(OpcStatusCode.BadNoCommunication, e);
            }

            
            // variables of enclosing method, allow access in local function
            var wrapperServerIsStarted = true;

            // The flag starts true because Start succeeded above. Only the monitoring thread calls
            // this method and RestartOPCWrapper. The flag is cleared before Stop, so a Stop that
            // throws still counts as stopped, and the next successful probe restarts the server.
            void ShutdownOPCWrapper()
            {
                // do not shutdown server multiple times
                if (!wrapperServerIsStarted)
                    return;
                wrapperServerIsStarted = false;

                Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} Shutting down OPC Wrapper Server ({server.Address}) ...");
                try
                {
                    // stop and dispose server, NOT on failure
                    server.Stop();
                    Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} Shut down of OPC Wrapper Server ({server.Address}) was successful");
                }
                catch (Exception e)
                {
                    Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} Shutting down OPC Wrapper Server ({server.Address}) has encountered an exception {e}");
                }
            }
            
            // ReSharper disable once CognitiveComplexity
            void RestartOPCWrapper()
            {
                // do not restart server multiple times
                if (wrapperServerIsStarted)
                    return;

                // If Start throws, the flag stays false, so the next probe five seconds later
                // tries the restart again.
                Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} Restarting OPC Wrapper Server ({server.Address}) ...");
                try
                {
                    // start server again, if OPC Classic Wrapped Server is up again
                    server.Start();
                    wrapperServerIsStarted = true;
                    Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} Restart of OPC Wrapper Server ({server.Address}) was successful");
                }
                catch (Exception e)
                {
                    Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} Restarting OPC Wrapper Server ({server.Address}) has encountered an exception {e}");
                }
            }

            // Used only when break monitoring is off. Dispose runs even when Stop throws.
            void FinalShutdown()
            {
                try
                {
                    server.Stop();
                }
                catch (Exception)
                {
                    // ignore errors on stop, the server is disposed anyway
                }
                finally
                {
                    server.Dispose();
                }
            }
            
            if (!setup.UseBreakMonitoring)
                return (server, FinalShutdown);

            // The initial count is 0, so Wait(5000) times out and returns false every 5 seconds,
            // which paces the probes. Release from the stop action makes Wait return true, and the
            // loop ends.
            var monitoringWaitSemaphore = new SemaphoreSlim(0);
            // Each round reconnects to the wrapped COM server if no connection is held, then
            // probes it. Losing the server stops the wrapper server, and getting it back restarts
            // it. The thread owns the server's final shutdown and disposal.
            var monitoringThread = new Thread(() =>
            {
                // Non-null only while a live COM reference to the wrapped server is held.
                IOPCShutdown? wrappedServerIOPCShutdown = null;
                
                
                Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} Start OPC Wrapper monitoring thread for {setup.Address}" + 
                            $" / {Environment.CurrentManagedThreadId}");

                try
                {
                    do
                    {
                        // STEP 1: create and try to establish connection to the OPC Classic Server (UA Server is DOWN)
                        // note: comserver is null after program start or after reconnect
                        if (wrappedServerIOPCShutdown == null)
                        {
                            try
                            {
                                Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} Try to create instance of already running OPC Classic Server"
                                    + $" ({setup.WrappedServer.ClassId}, {setup.WrappedServer.Host ?? "n/v"},"
                                    + $" {nameof(setup.WrappedServer.HostIdentity)}: {(setup.WrappedServer.HostIdentity != null)})");
                                // Creates a new COM instance on the configured host, impersonating
                                // HostIdentity when one is set.
                                Object comServer = ComUtils.CreateInstance(
                                    setup.WrappedServer.ClassId,
                                    setup.WrappedServer.Host,
                                    setup.WrappedServer.HostIdentity?.GetContent<Opc.Ua.Com.UserIdentity>());

                                // A server without IOPCShutdown cannot be probed. The instance is
                                // released, and the throw below is handled like an unreachable
                                // server, which shuts the wrapper down.
                                if (!(comServer is IOPCShutdown shutdown))
                                {
                                    Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} No more or no supported shutdown functionality from OPC Classic Server");
                                    ComUtils.ReleaseServer(comServer);
                                    throw new InvalidOperationException("No more or no supported shutdown functionality from OPC Classic Server.");
                                }

                                wrappedServerIOPCShutdown = shutdown;
                                Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} Create instance of already running OPC Classic Server" +
                                              $" ({setup.WrappedServer.ClassId}) was successful");
                            }
                            catch (Exception ex)
                            {
                                // Create instance of OPC Classic Server failed because OPC server is not available
                                Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} No shutudown monitoring because {ex.Message}");
                                // The wrapper server stays down until a later round connects. On
                                // the first round this stops the server that was just started.
                                ShutdownOPCWrapper();
                            }
                        }


                        // STEP 2: test tiny communication with OPC Classic Server to check if still running (e.g. OPC UA Server is UP)
                        // note: if comserver is not null then there is an active connection
                        if (wrappedServerIOPCShutdown != null)
                        {
                            var isConnected = false;

                            try
                            {
                                Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} Try to get state of OPC Classic Server");
                                // Used here as the liveness probe: GetState is called and the
                                // returned state is freed. Only a call that does not throw sets
                                // isConnected.
                                ReleaseCOMServer(wrappedServerIOPCShutdown);
                                isConnected = true;
                                Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} Get state of OPC Classic Server was successful");
                            }
                            catch (COMException e) when (e.ErrorCode == hResultRpcServerNotAvailable)
                            {
                                Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} Exception shutdown monitoring check" +
                                              " => shutdown OPC UA Wrapper server");
                                
                                // detect transition from alive to disconnected
                                // release because there will be a new connection at reconnect
                                ComUtils.ReleaseServer(wrappedServerIOPCShutdown);
                                wrappedServerIOPCShutdown = null;
                                ShutdownOPCWrapper();
                            }
                            catch (Exception e)
                            {
                                // Other errors keep the COM reference and leave the wrapper server
                                // as it is. The next round probes again.
                                Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} Exception shutdown monitoring check {e.Message}");
                            }

                            // active connection and OPC Classic Server is up and running => restart in case
                            // transition from terminate/shutdown (down) to connected (ok)
                            if (isConnected)
                                RestartOPCWrapper();
                        }

                    } while (!monitoringWaitSemaphore.Wait(5000)); // loop is left when request for finish of coordinator
                }
                finally
                {
                    Utils.Trace(Utils.TraceMasks.ExternalSystem, $"{TracePrefix} Exit {nameof(IOPCShutdown)} monitoring loop");

                    // The COM reference is dropped before the wrapper server is stopped.
                    if (wrappedServerIOPCShutdown != null)
                    {
                        ComUtils.ReleaseServer(wrappedServerIOPCShutdown);
                        wrappedServerIOPCShutdown = null;
                    }
                    
                    try
                    {
                        ShutdownOPCWrapper();
                    }
                    finally
                    {
                        // Dispose runs even if the shutdown throws. Disposal happens on this
                        // thread, which is why the stop action must Join before it returns.
                        server.Dispose();
                    }
                }

            });
            monitoringThread.Start();

            // use a local flag to prevent the semaphore gets disposed multiple times
            var isStopped = false;
            
            // Repeated calls return at once. Release wakes the thread, and Join blocks until the
            // server is shut down and disposed. The semaphore is disposed only after Join, because
            // the thread is still waiting on it until then.
            void StopMonitoringThreadOrClientBreakDetection()
            {
                if (isStopped)
                    return;
                
                isStopped = true;
                monitoringWaitSemaphore.Release();
                monitoringThread.Join();
                monitoringWaitSemaphore.Dispose();
            }

            return (server, StopMonitoringThreadOrClientBreakDetection);
        }

        /// <summary>
        /// Merges the configured values over the current global COM security settings and treats
        /// the global settings as set once. If they are already initialized, any differing value
        /// throws. Otherwise they are initialized only when at least one value is configured, and
        /// the current defaults stay untouched when none is.
        /// </summary>
        private static void InitializeSecurity(OpcClassicWrapperSetup setup)
        {
            // read current settings of the global COM security
            uint authenticationLevel     = ComUtils.AuthenticationLevel;
            uint authenticationService   = ComUtils.AuthenticationService;
            uint authorizationService    = ComUtils.AuthorizationService;
            uint impersonationLevel      = ComUtils.ImpersonationLevel;
            uint proxyCapabilities       = ComUtils.ProxyCapabilities;

            // override global settings
            if (setup.AuthenticationLevel.HasValue)
                authenticationLevel = (uint)setup.AuthenticationLevel.Value;
            if (setup.AuthenticationService.HasValue)
                authenticationService = (uint)setup.AuthenticationService.Value;
            if (setup.AuthorizationService.HasValue)
                authorizationService = (uint)setup.AuthorizationService.Value;
            if (setup.ImpersonationLevel.HasValue)
                impersonationLevel = (uint)setup.ImpersonationLevel.Value;
            if (setup.ProxyCapabilities.HasValue)
                proxyCapabilities = (uint)setup.ProxyCapabilities.Value;

            // check if global settings were initialized; if yes, they must match with our settings
            if (ComUtils.IsInitialized)
            {
                // A value left null in the setup takes the global value and so always matches.
                // Only an explicitly configured value that differs throws.
                if (
                    authenticationLevel != ComUtils.AuthenticationLevel     ||
                    authenticationService != ComUtils.AuthenticationService ||
                    authorizationService != ComUtils.AuthorizationService   ||
                    impersonationLevel != ComUtils.ImpersonationLevel       ||
                    proxyCapabilities != ComUtils.ProxyCapabilities)
                {
                    throw new InvalidOperationException("Cannot initialize COM Security.  Already initialized.");
                }
            }
            else
            {
                // initialize global COM security only when any of the values was changed
                if (setup.AuthenticationLevel.HasValue ||
                    setup.AuthenticationService.HasValue ||
                    setup.AuthorizationService.HasValue ||
                    setup.ImpersonationLevel.HasValue ||
                    setup.ProxyCapabilities.HasValue)
                {
                    ComUtils.InitializeSecurity(
                        authenticationLevel,
                        authenticationService,
                        authorizationService,
                        impersonationLevel,
                        proxyCapabilities);
                }
            }
        }

        /// <summary>
        /// Any connection failure yields false. The client is disposed in both cases.
        /// </summary>
        private static Boolean TryConnect(Uri address)
        {
            using var client = new TcpClient();
            try
            {
                client.Connect(address.Host, address.Port);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Calls GetState on the wrapped server and frees the returned state. A COM error from
        /// GetState propagates to the caller. A null state pointer throws
        /// InvalidOperationException.
        /// </summary>
        internal static void ReleaseCOMServer(IOPCShutdown comServer)
        {
            comServer.GetState(out IntPtr pState);
            if (pState == IntPtr.Zero)
                throw new InvalidOperationException("Invalid result of IOPCShutdown.GetState");

            // Destruct the structure
            Marshal.DestroyStructure(pState, typeof(tagOPCSHUTDOWNSTATE));
            // DestroyStructure releases what the fields point to, and FreeCoTaskMem then frees the
            // block itself. The fields can no longer be read once the block is freed, so the order
            // matters.
            Marshal.FreeCoTaskMem(pState);
        }
    }
}
