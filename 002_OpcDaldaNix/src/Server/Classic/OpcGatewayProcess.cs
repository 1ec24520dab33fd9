using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Server.Classic
{
    /// <summary>
    /// A COM surrogate process hosting a COM DA server.
    /// </summary>
    public class OpcGatewayProcess
        : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Stored without checks; a null or wrong path only fails once Open calls Process.Start.
        /// </summary>
        private readonly string _gatewayFilePath;
        /// <summary>
        /// Non-null from Open until Dispose; Open, PerformRequest, IsAlive and Dispose all use it to
        /// tell whether the process has been started.
        /// </summary>
        private Process _process;
        private JsonPipe _reader;
        private JsonPipe _writer;
        private Thread _thread;
        /// <summary>
        /// Written by the stderr thread and read by the request path, so every access goes through
        /// Volatile to see the latest text.
        /// </summary>
        private string _lastError;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcGatewayProcess"/> class
        /// using a default COM surrogate process hosting a COM DA server.
        /// </summary>
        /// <param name="gatewayFilePath">The file path to the COM surrogate process.</param>
        public OpcGatewayProcess(string gatewayFilePath)
        {
            // Nothing is launched here; the process only starts when Open is called.
            _gatewayFilePath = gatewayFilePath;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Determines whether the gateway process is alive.
        /// </summary>
        /// <value>
        /// <c>true</c> if the gateway process is alive; otherwise, <c>false</c>.
        /// </value>
        public bool IsAlive => _process?.HasExited == false;

        #endregion

        #region Public Methods

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Opens the gateway process.
        /// </summary>
        public void Open()
        {
            // Open may run only once per instance; a second call throws even if the first process
            // has already exited.
            if (_process != null)
            {
                throw new InvalidOperationException();
            }

            string processArguments;
            using (var currentProcess = Process.GetCurrentProcess())
            {
                // Passes this process's id to the gateway with "-p", e.g. "-p 4312", formatted
                // with the invariant culture so the digits never depend on the user's locale.
                processArguments = "-p " + currentProcess.Id.ToString(CultureInfo.InvariantCulture);
            }

            // UseShellExecute must be false for the three standard streams to be redirected.
            var processStartInfo = new ProcessStartInfo(_gatewayFilePath, processArguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                StandardErrorEncoding = System.Text.Encoding.UTF8
            };

            // Process.Start may return null; the next lines use process without a null check.
            var process = Process.Start(processStartInfo);

            _process = process;
            // The gateway's stdout carries the JSON responses; int.MaxValue is passed as the
            // JsonPipe limit.
            _reader = new JsonPipe(
                process.StandardOutput.BaseStream,
                int.MaxValue);
            // Requests are written to the gateway's stdin through this second pipe.
            _writer = new JsonPipe(
                process.StandardInput.BaseStream,
                int.MaxValue);

            // Stderr is drained on its own thread so the gateway cannot block on a full error pipe
            // while the request path waits on stdout.
            _thread = new Thread(() =>
            {
                try
                {
                    using (var stream = process.StandardError)
                    {
                        // ReadToEnd returns only when the gateway closes stderr, normally when it
                        // exits, so _lastError holds the complete error text.
                        Volatile.Write(ref _lastError, process.StandardError.ReadToEnd());
                    }
                }
                catch (Exception exception)
                {
                    // A read failure is recorded as the error text instead of being thrown, since
                    // an exception on this thread would end the host process.
                    Volatile.Write(ref _lastError, exception.Message);
                }
            });

            // Started last, after both pipes exist, so Dispose and PerformRequest can rely on
            // _thread being set whenever _process is.
            _thread.Start();
        }

        /// <summary>
        /// Starts the server.
        /// </summary>
        /// <param name="serverUrl">The URL under which the server should listen for incomming connections.</param>
        /// <param name="userAuthentication">
        /// The username and password used to authenticate access to the COM server .
        /// If the argument is null the security context of the gateway process is used.
        /// </param>
        /// <param name="transportQuotas">
        /// The transport parameters applied to the UA binary socket
        /// that is offered to communicate with the COM server.
        /// </param>
        /// <param name="organization">
        /// The organization of the server.
        /// </param>
        /// <param name="supportsBrowseTo">
        /// <c>true</c> if the server should support the legacy BrowseTo method; otherwise, <c>false</c>.
        /// </param>
        /// <param name="token">
        /// The token used to abort the operation.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="serverUrl"/> is <c>null</c>
        /// -or- <paramref name="transportQuotas"/> is <c>null</c>
        /// </exception>
        /// <exception cref="OperationCanceledException">
        /// <paramref name="token"/> has been canceled.
        /// </exception>
        /// <exception cref="EndOfStreamException">
        /// the gateway process has terminated unexpectedly.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// the gateway process returned an error.
        /// </exception>
        public void StartServer(
            string serverUrl,
            (string username, string password)? userAuthentication,
            TransportQuotas transportQuotas,
            int organization = 0,
            bool supportsBrowseTo = true,
            CancellationToken token = default)
        {
            // Only null is rejected; an empty URL is passed on and left to the gateway to refuse.
            serverUrl.AssertNotNull(nameof(serverUrl), ensureNotEmpty: false);
            transportQuotas.AssertNotNull(nameof(transportQuotas), ensureNotEmpty: false);

            var requestMessage = new JObject
            {
                ["method"] = "StartServer",
                ["listenerUrl"] = serverUrl,
                ["credentials"] = userAuthentication.HasValue
                    ? new JObject()
                    {
                        ["username"] = userAuthentication.Value.username,
                        ["password"] = userAuthentication.Value.password,
                    }
                    : null,
                ["limits"] = new JObject()
                {
                    ["timeout"] = transportQuotas.OperationTimeout,
                    ["maxArrayLength"] = transportQuotas.MaxArrayLength,
                    ["maxByteStringLength"] = transportQuotas.MaxByteStringLength,
                    ["maxStringLength"] = transportQuotas.MaxStringLength,
                    ["maxBufferSize"] = transportQuotas.MaxBufferSize,
                    ["maxMessageSize"] = transportQuotas.MaxMessageSize
                },
                ["options"] = new JObject
                {
                    ["organization"] = organization,
                    ["supportsBrowseTo"] = supportsBrowseTo
                },
            };

            PerformRequest(requestMessage, token);
        }

        /// <summary>
        /// Stops the server.
        /// </summary>
        /// <param name="token">
        /// The token used to abort the operation.
        /// </param>
        /// <exception cref="OperationCanceledException">
        /// <paramref name="token"/> has been canceled.
        /// </exception>
        /// <exception cref="EndOfStreamException">
        /// the gateway process has terminated unexpectedly.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// the gateway process returned an error.
        /// </exception>
        public void StopServer(CancellationToken token = default)
        {
            // Only the method name is sent; the reply is checked for "error" in the same way as
            // for StartServer.
            var requestMessage = new JObject
            {
                ["method"] = "StopServer",
            };

            PerformRequest(requestMessage, token);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged
        /// resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the managed path does cleanup; when _process is null, Open never ran and there
            // is nothing to release.
            if (disposing && _process != null)
            {
                try
                {
                    // Kill can throw if the process exits between the check and the call, which is
                    // why any error is ignored.
                    if (!_process.HasExited)
                    {
                        _process.Kill();
                    }
                }
                catch { }

                // Joined after the kill so that the stderr stream has closed and ReadToEnd can
                // return; joining first could wait forever on a live gateway.
                _thread.Join();

                try
                {
                    // Makes sure the process has fully ended before its handle is released below.
                    _process.WaitForExit();
                }
                catch (Win32Exception) { }

                // The pipes are released before the Process object that owns the underlying
                // streams.
                _writer.Dispose();
                _reader.Dispose();
                _process.Dispose();
                _process = null;
            }
        }
        #endregion

        #region Private Methods

        private void PerformRequest(JObject requestMessage, CancellationToken token)
        {
            // Calling a request before Open throws instead of failing on a null pipe.
            if (_process == null)
            {
                throw new InvalidOperationException();
            }

            // Checked before registering, so an already cancelled token never kills the gateway or
            // sends the request.
            token.ThrowIfCancellationRequested();

            // Cancelling during a request kills the gateway, which ends the blocking read with
            // EndOfStreamException; the registration is dropped once the request is done.
            using (token.Register(KillProcess))
            {
                _writer.Write(requestMessage);

                JObject responseMessage;
                try
                {
                    responseMessage = _reader.Read();
                }
                catch (EndOfStreamException)
                {
                    // If the stream ended because of cancellation, that is reported as
                    // OperationCanceledException instead of an end-of-stream error.
                    token.ThrowIfCancellationRequested();

                    // Waits for the stderr thread so _lastError holds the gateway's complete final
                    // output before it is read.
                    _thread.Join();

                    var lastError = Volatile.Read(ref _lastError);

                    if (!string.IsNullOrEmpty(lastError))
                    {
                        // Stderr text from the gateway, when there is any, is reported in place of
                        // the bare end-of-stream error.
                        throw new InvalidOperationException(lastError);
                    }

                    // With no error text, the original EndOfStreamException is rethrown with its
                    // stack trace kept.
                    throw;
                }

                // Any response with an "error" key is a failure, whatever else it carries.
                if (responseMessage.ContainsKey("error"))
                {
                    throw new InvalidOperationException((string)responseMessage["error"]);
                }
            }
        }

        private void KillProcess(Process process)
        {
            try
            {
                // The process may already have exited or been disposed; errors are ignored because
                // this runs from a cancellation callback.
                process.Kill();
            }
            catch { }
        }

        /// <summary>
        /// Kills the gateway process.
        /// </summary>
        private void KillProcess()
        {
            KillProcess(_process);
        }
        #endregion
    }
}
