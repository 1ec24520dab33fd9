// Stand-in of the OPC UA stack, written from this project's callers: the configuration types of the
// OPC Classic (COM) wrapper. There is no COM here: the types carry the settings the project writes
// and reads; creating or finding a COM server fails with BadNotSupported.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Opc.Ua.Com
{
    /// <summary>An OPC Classic specification: its category id and name.</summary>
    public partial class Specification
    {
        public Specification(string id, string description)
        {
            ID = id;
            Description = description;
        }

        public string ID { get; }

        public string Description { get; }

        public static readonly Specification Ae10 = new Specification("{58E13251-AC87-11d1-84D5-00608CB8A7E9}", "Alarms and Event 1.XX");
        public static readonly Specification Da10 = new Specification("{63D5F430-CFE4-11d1-B2C8-0060083BA1FB}", "Data Access 1.0a");
        public static readonly Specification Da20 = new Specification("{63D5F432-CFE4-11d1-B2C8-0060083BA1FB}", "Data Access 2.XX");
        public static readonly Specification Da30 = new Specification("{CC603642-66D7-48f1-B69A-B625E73652D7}", "Data Access 3.00");
        public static readonly Specification Hda10 = new Specification("{7DE5B060-E089-11d2-A5E6-000086339399}", "Historical Data Access 1.XX");

        public override string ToString()
        {
            return Description;
        }
    }

    /// <summary>The Windows identity COM calls to a host are made with.</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class UserIdentity
    {
        public UserIdentity()
        {
        }

        public UserIdentity(string domain, string userName, string password)
        {
            Domain = domain;
            UserName = userName;
            Password = password;
        }

        [DataMember(Order = 0)]
        public string Domain { get; set; }

        [DataMember(Order = 1)]
        public string UserName { get; set; }

        public string Password { get; set; }
    }

    /// <summary>How the wrapper organizes the address space of a DA server.</summary>
    public enum ComOrganization
    {
        Flat,
        Hierarchial
    }

    /// <summary>The COM helpers; there is no COM on this platform, so instances cannot be created.</summary>
    public static partial class ComUtils
    {
        public static uint AuthenticationLevel { get; private set; } = 2;

        public static uint AuthenticationService { get; private set; } = 10;

        public static uint AuthorizationService { get; private set; } = 0;

        public static uint ImpersonationLevel { get; private set; } = 2;

        public static uint ProxyCapabilities { get; private set; } = 0;

        public static bool IsInitialized { get; private set; }

        /// <summary>Records the process-wide COM security settings.</summary>
        public static void InitializeSecurity(uint authenticationLevel, uint authenticationService, uint authorizationService, uint impersonationLevel, uint proxyCapabilities)
        {
            AuthenticationLevel = authenticationLevel;
            AuthenticationService = authenticationService;
            AuthorizationService = authorizationService;
            ImpersonationLevel = impersonationLevel;
            ProxyCapabilities = proxyCapabilities;
            IsInitialized = true;
        }

        public static object CreateInstance(Guid clsid, string hostName, UserIdentity identity)
        {
            throw new ServiceResultException(StatusCodes.BadNotSupported, "COM servers cannot be created on this platform.");
        }

        public static void ReleaseServer(object server)
        {
            if (server is IDisposable disposable)
                disposable.Dispose();
        }
    }

    /// <summary>Lists the OPC Classic servers of a host (none without COM).</summary>
    public partial class ServerFactory : IDisposable
    {
        public string Host { get; private set; }

        public void Connect(string host, UserIdentity identity)
        {
            Host = host;
        }

        public void Disconnect()
        {
            Host = null;
        }

        public Uri[] GetAvailableServers(params Specification[] specifications)
        {
            if (Host == null)
                throw new ServiceResultException(StatusCodes.BadNotConnected);

            return new Uri[0];
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}

namespace Opc.Ua.Com.Client
{
    /// <summary>The settings of a wrapped OPC Classic server.</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    [KnownType(typeof(ComDaClientConfiguration))]
    [KnownType(typeof(ComAeClientConfiguration))]
    [KnownType(typeof(ComHdaClientConfiguration))]
    public partial class ComClientConfiguration
    {
        [DataMember(Order = 0)]
        public string ServerUrl { get; set; }

        [DataMember(Order = 1)]
        public string ServerName { get; set; }

        [DataMember(Order = 2)]
        public int MaxReconnectWait { get; set; } = 10000;

        [DataMember(Order = 3)]
        public string SeperatorChars { get; set; }

        [DataMember(Order = 4)]
        public StringCollection AvailableLocales { get; set; }

        [DataMember(Order = 5)]
        public UserIdentity HostIdentity { get; set; }

        /// <summary>Receives the errors of the wrapped server.</summary>
        public Action<Exception> ExceptionCallback { get; set; }
    }

    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class ComDaClientConfiguration : ComClientConfiguration
    {
        [DataMember(Order = 10)]
        public bool BrowseToNotSupported { get; set; }

        [DataMember(Order = 11)]
        public ComOrganization Organization { get; set; }
    }

    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class ComAeClientConfiguration : ComClientConfiguration
    {
    }

    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class ComHdaClientConfiguration : ComClientConfiguration
    {
        [DataMember(Order = 10)]
        public bool AddCapabilitiesToServerObject { get; set; }

        [DataMember(Order = 11)]
        public int AttributeSamplingInterval { get; set; }

        [DataMember(Order = 12)]
        public bool TreatUncertainAsBad { get; set; }

        [DataMember(Order = 13)]
        public byte PercentDataBad { get; set; }

        [DataMember(Order = 14)]
        public byte PercentDataGood { get; set; }

        [DataMember(Order = 15)]
        public bool SteppedSlopedExtrapolation { get; set; }
    }

    [CollectionDataContract(Name = "ListOfComClientConfiguration", Namespace = Namespaces.OpcUaConfig, ItemName = "ComClientConfiguration")]
    public partial class ComClientConfigurationCollection : List<ComClientConfiguration>
    {
    }

    /// <summary>The wrapper server's configuration extension: the wrapped servers.</summary>
    [DataContract(Namespace = Namespaces.OpcUaConfig)]
    public partial class ComWrapperServerConfiguration
    {
        [DataMember(Order = 0)]
        public ComClientConfigurationCollection WrappedServers { get; set; }
    }

    /// <summary>A connection to a COM server (its COM object, none on this platform).</summary>
    public partial class ComObject
    {
        public object Unknown { get; protected set; }
    }

    public partial class ComClient : ComObject
    {
    }

    /// <summary>Holds the clients of a wrapped server.</summary>
    public partial class ComClientManager
    {
        public ComClient DefaultClient { get; protected set; }
    }

    /// <summary>The node manager of a wrapped server; its system handle is the ComClientManager.</summary>
    public partial class ComClientNodeManager
    {
        public SystemContext SystemContext { get; protected set; }
    }
}
