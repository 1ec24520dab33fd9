/*
 * Builds COM client configurations for a classic server descriptor. GetClassicInterfaces groups
 * the server's interfaces by category and merges each group into one interface.
 * GetComClientConfigurations then makes one configuration per merged interface of the
 * alarms-and-events, data access or historical data access category, and fills in the shared URL,
 * name, locales, reconnect wait and separator. Both methods are lazy iterators, so nothing runs
 * until the result is enumerated.
 */
using Opc.Ua;
using Opc.Ua.Com.Client;
using Opc.DaldaNix;
using Opc.DaldaNix.Classic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

internal sealed partial class ServerConfigurationFactory : Opc.DaldaNix.Server.OpcServerBase
{
    #region メソッド

    private static IEnumerable<ComClientConfiguration> GetComClientConfigurations(OpcClassicServerDescriptor server)
    {
        // Built once, so every yielded configuration shares this same locale collection instance.
        var availableLocales = new StringCollection();

        foreach (var locale in server.Locales)
            availableLocales.Add(locale);

        // Default separator, replaced by the node id factory's separator when that factory is an
        // OpcNominalNodeIdFactory.
        var separatorChars = StringResolver.GetString(1130689267);
        var pathSeparator = OpcNodeId.Factory as OpcNominalNodeIdFactory;

        if (pathSeparator != null)
            separatorChars = pathSeparator.Separator.ToString();

        foreach (var classicInterface in GetClassicInterfaces(server))
        {
            ComClientConfiguration clientConfiguration = null;

            if (classicInterface.Category == OpcClassicInterfaceCategory.AlarmsAndEvents)
            {
                // Alarms-and-events configurations set their own separator here, so the shared
                // fallback below leaves it in place.
                clientConfiguration = new ComAeClientConfiguration()
                {
                    SeperatorChars = StringResolver.GetString(1130568314)
                };
            }
            else if (classicInterface.Category == OpcClassicInterfaceCategory.DataAccess)
            {
                clientConfiguration = new ComDaClientConfiguration()
                {
                    BrowseToNotSupported = false,
                };
            }
            else if (classicInterface.Category == OpcClassicInterfaceCategory.HistoricalDataAccess)
            {
                var historicalDataClientConfiguration = new ComHdaClientConfiguration
                {
                    AddCapabilitiesToServerObject = true,
                    AttributeSamplingInterval = 1000,
                    TreatUncertainAsBad = true,
                    PercentDataBad = 0,
                    PercentDataGood = 100,
                    SteppedSlopedExtrapolation = false,
                };

                clientConfiguration = historicalDataClientConfiguration;
            }

            // Interfaces of any other category yield no configuration.
            if (clientConfiguration == null)
                continue;

            clientConfiguration.ServerUrl = server.Url.ToString();
            clientConfiguration.ServerName = classicInterface.ShortName;
            clientConfiguration.AvailableLocales = availableLocales;
            clientConfiguration.MaxReconnectWait = ReconnectWaitTime;

            if (clientConfiguration.SeperatorChars == null)
                clientConfiguration.SeperatorChars = separatorChars;

            yield return clientConfiguration;
        }
    }

    private static IEnumerable<OpcClassicInterface> GetClassicInterfaces(OpcClassicServerDescriptor server)
    {
        var classicInterfaces = server.Interfaces;
        var interfaceCategories = classicInterfaces.GroupBy(x => x.Category);

        foreach (var interfaceCategory in interfaceCategories)
        {
            // Aggregate has no seed: a one-interface group yields that interface unchanged, and
            // larger groups are combined with the | operator. GroupBy never produces an empty
            // group, so Aggregate does not throw.
            var interfaceCategoryClassicInterface = interfaceCategory.Aggregate((voters, next) => voters | next);

            yield return interfaceCategoryClassicInterface;
        }
    }

    #endregion
}
