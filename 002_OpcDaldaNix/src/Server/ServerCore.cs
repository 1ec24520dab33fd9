using Opc.Ua;
using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Hosts the <see cref="OpcServerInstance"/> of an <see cref="OpcServer"/>: a new instance is
    /// made on each start and dropped on stop.
    /// </summary>
    internal sealed class ServerCore
    {
        #region Private Fields

        private readonly OpcServer owner;
        private OpcServerInstance instance;

        #endregion

        #region Constructors

        public ServerCore(OpcServer owner)
        {
            this.owner = owner;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the shared data of the running instance, or null when none is running.
        /// </summary>
        public IServerInternal ServerInternalOrNull
        {
            get { return this.instance?.InternalDataOrNull; }
        }

        /// <summary>
        /// Gets the running (or starting) server instance, or null.
        /// </summary>
        public OpcServerInstance Instance
        {
            get { return this.instance; }
        }

        #endregion

        #region Methods

        public void Start(ApplicationConfiguration configuration)
        {
            var instance = new OpcServerInstance(this.owner);
            this.instance = instance;

            instance.Start(configuration);
        }

        public void Stop()
        {
            var instance = this.instance;
            this.instance = null;

            instance?.Stop();
            instance?.Dispose();
        }

        public void Activate()
        {
            this.instance?.Resume();
        }

        public void Deactivate()
        {
            this.instance?.Suspend();
        }

        public EndpointDescriptionCollection GetEndpoints()
        {
            return this.instance?.GetEndpoints() ?? new EndpointDescriptionCollection();
        }

        /// <summary>
        /// Returns the shared data of the running instance (throws when none is running).
        /// </summary>
        public IServerInternal GetCurrentInstance()
        {
            if (this.instance == null)
                throw new ServiceResultException(StatusCodes.BadServerHalted);

            return this.instance.InternalData;
        }

        public IServerInternal GetServerInternal()
        {
            return this.ServerInternalOrNull;
        }

        internal IServerInternal ezj()
        {
            return this.GetCurrentInstance();
        }

        internal ApplicationConfiguration ezi()
        {
            return this.instance?.Configuration;
        }

        #endregion
    }
}
