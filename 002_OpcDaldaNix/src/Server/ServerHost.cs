namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Hosts the server an <see cref="OpcServerServiceApplication{T}"/> runs; a
    /// <see cref="ServerRunner"/> starts and stops it.
    /// </summary>
    internal abstract class ServerHost
    {
        public abstract void Start();

        public abstract void Stop();
    }

    /// <summary>
    /// Hosts a server of the type <typeparamref name="T"/>.
    /// </summary>
    internal sealed class ServerHost<T> : ServerHost where T : OpcServerBase
    {
        public ServerHost(T server)
        {
            this.Server = server;
        }

        public T Server { get; }

        public override void Start()
        {
            this.Server.Start();
        }

        public override void Stop()
        {
            this.Server.Stop();
        }
    }
}
