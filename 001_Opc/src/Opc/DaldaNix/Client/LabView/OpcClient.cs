/*
 * Wraps the library's own OpcClient behind members that use strings and simple types. Node ids go
 * in as text, and results come back as the local OpcValue, OpcStatus and OpcNodeInfo wrappers.
 * Connection, state, timeout, events and disposal are all forwarded to the single inner client.
 */
using System;
using System.Linq;
using System.Web.Script.Serialization;
using Opc.DaldaNix;

namespace Opc.DaldaNix.Client.LabView
{
    public partial class OpcClient : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Created by the constructor and owned by this object; almost every member forwards to it,
        /// and Dispose disposes it.
        /// </summary>
        private readonly Opc.DaldaNix.Client.OpcClient _inner;

        /// <summary>
        /// Both credentials are kept here so that each setter can rebuild the inner identity from
        /// the current pair.
        /// </summary>
        private string _password;
        private string _userName;

        #endregion

        #region Constructors

        public OpcClient()
        {
            _inner = new Opc.DaldaNix.Client.OpcClient();
        }

        #endregion

        #region Public Properties

        public string Password
        {
            get => _password;
            set
            {
                _password = value;

                // An identity is set only when both user name and password are non-empty;
                // otherwise any earlier identity is cleared. The two setters can therefore be
                // called in either order.
                if (!string.IsNullOrEmpty(_userName) && !string.IsNullOrEmpty(_password))
                    _inner.Security.UserIdentity = new OpcClientIdentity(_userName, _password);
                else
                    _inner.Security.UserIdentity = null;
            }
        }

        public string ServerAddress
        {
            get => _inner.ServerAddress?.ToString();
            // new Uri throws for a null, malformed or relative value, so an absolute address is
            // required. The getter returns null while no address is set.
            set => _inner.ServerAddress = new Uri(value);
        }

        public OpcClientState State => _inner.State;

        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;

                if (!string.IsNullOrEmpty(_userName) && !string.IsNullOrEmpty(_password))
                    _inner.Security.UserIdentity = new OpcClientIdentity(_userName, _password);
                else
                    _inner.Security.UserIdentity = null;
            }
        }

        public int OperationTimeout
        {
            get => _inner.OperationTimeout;
            set => _inner.OperationTimeout = value;
        }

        #endregion

        #region Public Methods

        public void Connect() => _inner.Connect();

        public void Disconnect() => _inner.Disconnect();

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public object[] CallMethod(
            string objectId,
            string methodId,
            object[] arguments) => _inner.CallMethod(objectId, methodId, arguments);

        public OpcValue ReadNode(string nodeId) => ReadNode(nodeId, OpcAttribute.Value);

        /// <summary>
        /// Wrapping the inner result makes ByteString values reach callers as byte[].
        /// </summary>
        public OpcValue ReadNode(string nodeId, OpcAttribute attribute) => new OpcValue(_inner.ReadNode(nodeId, attribute));

        public OpcStatus WriteNode(string nodeId, object value) => new OpcStatus(_inner.WriteNode(nodeId, value));

        /// <summary>
        /// Each path element is converted to OpcName. A null result from the inner call becomes a
        /// null string.
        /// </summary>
        public string TranslatePath(string nodeId, string[] pathElements) => _inner.TranslatePath(nodeId, pathElements.Select(s => (OpcName)s))?.ToString();

        public OpcNodeInfo BrowseNode(string nodeId)
        {
            var node = _inner.BrowseNode(nodeId);
            return new OpcNodeInfo(node.NodeId.ToString(), node.Name.ToString());
        }

        /// <summary>
        /// ToArray runs the child browse immediately and copies each child's id and name into plain
        /// OpcNodeInfo objects.
        /// </summary>
        public OpcNodeInfo[] BrowseChildNodes(string nodeId) => _inner.BrowseNode(nodeId).Children().Select(n => new OpcNodeInfo(n.NodeId.ToString(), n.Name.ToString())).ToArray();

        /// <summary>
        /// Handlers are attached directly to the inner client's event, so the inner client raises
        /// them, and removal must pass the same delegate.
        /// </summary>
        public event EventHandler<OpcClientStateChangedEventArgs> StateChanged
        {
            add { _inner.StateChanged += value; }
            remove { _inner.StateChanged -= value; }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// The inner client is disposed only on the explicit Dispose path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                _inner.Dispose();
        }

        #endregion
    }
}
