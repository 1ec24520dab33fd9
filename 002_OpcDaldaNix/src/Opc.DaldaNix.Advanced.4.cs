using Opc.Ua;
using Opc.Ua.Com.Client;
using Opc.DaldaNix;
using Opc.DaldaNix.Classic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
///   将各个 OPC UA 的数据类型进行映射和管理。
/// </summary>
internal sealed partial class EncodingDataTypeSystem : OpcDataTypeSystem
{
    #region メソッド

    /// <summary>
    /// Yields each assembly that declares at least one coded type with an encoding of this system's
    /// encoding type, paired with the distinct namespaces of those encodings. Assemblies with no
    /// match are skipped rather than returned with an empty array.
    /// </summary>
    private IEnumerable<(Assembly, OpcNamespace[])> GetNamespacesByAssembly()
    {
        var encodingType = this.EncodingType;
        var assemblies = AssemblyArrayHelper.ToArray(this.GetAssemblies());

        foreach (var assembly in assemblies)
        {
            var namespaces = new List<OpcNamespace>();
            var encodingTypes = TypeFilters.GetTypes(assembly, OpcData.IsCoded);

            foreach (var encodingTypeInfo in encodingTypes)
            {
                var encodings = EncodingReader.GetOpcEncodings(encodingTypeInfo);

                foreach (var encoding in encodings)
                {
                    if (encoding.Type == encodingType)
                        namespaces.Add(encoding.Namespace);
                }
            }

            // Several types can share one namespace, so duplicates are removed before the array is
            // built.
            if (namespaces.Count != 0)
                yield return (assembly, namespaces.Distinct().ToArray());
        }
    }

    private IEnumerable<OpcDataTypeDictionary> GetDictionaries(IEnumerable<OpcDataTypeDictionary> dictionaries)
    {
        foreach (var typeDictionary in this.GetBaseDictionaries(dictionaries))
            yield return typeDictionary;

        var encodingType = this.EncodingType;

        var assemblies = AssemblyArrayHelper.ToArray(this.GetAssemblies());
        // Unlike GetNamespacesByAssembly, this scans every type from GetTypes without the
        // OpcData.IsCoded filter; any type carrying an encoding of the matching type is picked up.
        var encodingAssemblies = assemblies.SelectMany(x => x.GetTypes(), (y, z) => (Assembly: y, TypeInfo: z))
                                           .SelectMany(x => EncodingReader.GetOpcEncodings(x.TypeInfo), (y, z) => (Assembly: y.Assembly, TypeInfo: y.TypeInfo, Encoding: z))
                                           .Where(p => p.Encoding.Type == encodingType);
        // One group per (assembly, namespace) pair, so an assembly spanning two namespaces yields
        // two dictionaries.
        var encodingGroups = encodingAssemblies.GroupBy(x => (Assembly: x.Assembly, Namespace: x.Encoding.Namespace),
                                                        x => x.TypeInfo);

        //
        // 列挙されたグループに該当するすべての型ディクショナリの各エンコード情報型
        //

        var typeDictionaryCollection = dictionaries.OfType<CachedDataTypeDictionary>();

        foreach (var encodingGroup in encodingGroups)
        {
            var encodingAssembly = encodingGroup.Key.Assembly;
            var encodingNamespace = encodingGroup.Key.Namespace;
            var dictionaryName = CachedDataTypeDictionary.GetName(encodingAssembly, this);

            //
            // 型ディクショナリを取得し、存在しなかったら作成する
            //

            var createdNew = false;
            // An existing cached dictionary is reused when it matches the assembly, name and
            // namespace; its type infos are still added below.
            var typeDictionary = typeDictionaryCollection.FirstOrDefault(x => x.Matches(encodingAssembly, dictionaryName, encodingNamespace));

            if (typeDictionary == null)
            {
                createdNew = true;

                typeDictionary = CachedDataTypeDictionary.Create(encodingAssembly, this, encodingNamespace);
                // Initialization happens before any type info is added.
                typeDictionary.InitializeDictionary(true);
            }

            foreach (var encodingTypeInfo in encodingGroup)
            {
                // Each type is wrapped with a reference to the dictionary that will own it.
                var encodingInfo = new CustomDataTypeInfo(MemberDataTypeInfo.Create(encodingTypeInfo), typeDictionary);

                typeDictionary.AddTypeInfo(encodingInfo);
            }

            //
            // 新しく作成した型ディクショナリ以外はここで終了する
            //
            if (!createdNew)
                continue;

            // Only newly created dictionaries are yielded; existing ones were already produced by
            // GetBaseDictionaries, so yielding them again would duplicate them.
            yield return typeDictionary;
        }
    }

    #endregion
}

internal static partial class TypeFilters
{
    #region メソッド

    /// <summary>
    /// Filters the assembly's types lazily; the predicate is checked when enumeration starts, not
    /// when this is called.
    /// </summary>
    internal static IEnumerable<Type> GetTypes(Assembly assembly, Func<Type, bool> predicate)
    {
        ArgumentGuard.NotNull(predicate, StringResolver.GetString(1130598920), false);

        foreach (var type in GetAllTypes(assembly))
        {
            if (predicate(type))
                yield return type;
        }
    }

    /// <summary>
    /// Depth-first: each type is followed immediately by its nested types, recursively. For A
    /// containing B containing C, then D, the order is A, B, C, D.
    /// </summary>
    internal static IEnumerable<Type> GetTypes(Type[] types)
    {
        for (var index = 0; index < types.Length; index++)
        {
            var type = types[index];

            yield return type;

            foreach (var nestedType in GetTypes(type.GetNestedTypes()))
                yield return nestedType;
        }
    }

    #endregion
}

internal static partial class LicenseProducts
{
    #region メソッド

    /// <summary>
    /// Each tuple holds the product, whether a non-empty license key is set for it, and whether it
    /// is licensed for the assembly. The order is always framework, client, server.
    /// </summary>
    internal static IEnumerable<(LicensedProduct, bool, bool)> GetLicenseStatuses(Assembly assembly)
    {
        yield return (FrameworkProduct, !string.IsNullOrEmpty(Opc.DaldaNix.Licenser.LicenseKey), FrameworkProduct.IsLicensed(assembly));
        yield return (ClientProduct, !string.IsNullOrEmpty(Opc.DaldaNix.Client.Licenser.LicenseKey), ClientProduct.IsLicensed(assembly));
        yield return (ServerProduct, !string.IsNullOrEmpty(Opc.DaldaNix.Server.Licenser.LicenseKey), ServerProduct.IsLicensed(assembly));
    }

    #endregion
}

internal sealed partial class ServerConfigurationFactory : Opc.DaldaNix.Server.OpcServerBase
{
    #region メソッド

    /// <summary>
    /// Produces one COM client configuration per interface category of the classic server; unknown
    /// categories are skipped.
    /// </summary>
    private static IEnumerable<ComClientConfiguration> GetComClientConfigurations(OpcClassicServerDescriptor server)
    {
        var availableLocales = new StringCollection();

        foreach (var locale in server.Locales)
            availableLocales.Add(locale);

        // The nominal node id factory's separator overrides the default separator when that
        // factory is in use.
        var separatorChars = StringResolver.GetString(1130689267);
        var pathSeparator = OpcNodeId.Factory as OpcNominalNodeIdFactory;

        if (pathSeparator != null)
            separatorChars = pathSeparator.Separator.ToString();

        foreach (var classicInterface in GetClassicInterfaces(server))
        {
            ComClientConfiguration clientConfiguration = null;

            if (classicInterface.Category == OpcClassicInterfaceCategory.AlarmsAndEvents)
            {
                // Alarms and events keep their own separator; the shared default below only fills
                // configurations left null.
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

            if (clientConfiguration == null)
                continue;

            // All configurations share one locale collection instance.
            clientConfiguration.ServerUrl = server.Url.ToString();
            clientConfiguration.ServerName = classicInterface.ShortName;
            clientConfiguration.AvailableLocales = availableLocales;
            clientConfiguration.MaxReconnectWait = ReconnectWaitTime;

            if (clientConfiguration.SeperatorChars == null)
                clientConfiguration.SeperatorChars = separatorChars;

            yield return clientConfiguration;
        }
    }

    /// <summary>
    /// Merges all interfaces of the same category into one value by OR-ing them, so each category
    /// is yielded once. Aggregate needs a non-empty group, and GroupBy never produces an empty one.
    /// </summary>
    private static IEnumerable<OpcClassicInterface> GetClassicInterfaces(OpcClassicServerDescriptor server)
    {
        var classicInterfaces = server.Interfaces;
        var interfaceCategories = classicInterfaces.GroupBy(x => x.Category);

        foreach (var interfaceCategory in interfaceCategories)
        {
            var interfaceCategoryClassicInterface = interfaceCategory.Aggregate((voters, next) => voters | next);

            yield return interfaceCategoryClassicInterface;
        }
    }

    #endregion
}
