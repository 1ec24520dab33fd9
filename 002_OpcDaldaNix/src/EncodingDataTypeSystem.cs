/*
 * Two lazy iterators scan the assemblies the type system returns for types whose encodings have
 * this system's encoding type. GetNamespacesByAssembly pairs each such assembly with the distinct
 * namespaces of those encodings. GetDictionaries yields the base dictionaries first. For each
 * assembly and namespace pair, it then reuses a matching cached dictionary from those passed in,
 * or creates and initializes one. It adds a type info for every type of the pair and yields only
 * the dictionaries it created.
 */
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

    private IEnumerable<(Assembly, OpcNamespace[])> GetNamespacesByAssembly()
    {
        var encodingType = this.EncodingType;
        var assemblies = AssemblyArrayHelper.ToArray(this.GetAssemblies());

        foreach (var assembly in assemblies)
        {
            var namespaces = new List<OpcNamespace>();
            // Only types that pass OpcData.IsCoded are checked here, while GetDictionaries checks
            // every type of each assembly.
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

            // Assemblies with no matching encoding are skipped, and Distinct keeps one entry when
            // several types name the same namespace.
            if (namespaces.Count != 0)
                yield return (assembly, namespaces.Distinct().ToArray());
        }
    }

    private IEnumerable<OpcDataTypeDictionary> GetDictionaries(IEnumerable<OpcDataTypeDictionary> dictionaries)
    {
        // The base dictionaries are yielded before any created dictionary.
        foreach (var typeDictionary in this.GetBaseDictionaries(dictionaries))
            yield return typeDictionary;

        var encodingType = this.EncodingType;

        var assemblies = AssemblyArrayHelper.ToArray(this.GetAssemblies());
        var encodingAssemblies = assemblies.SelectMany(x => x.GetTypes(), (y, z) => (Assembly: y, TypeInfo: z))
                                           .SelectMany(x => EncodingReader.GetOpcEncodings(x.TypeInfo), (y, z) => (Assembly: y.Assembly, TypeInfo: y.TypeInfo, Encoding: z))
                                           .Where(p => p.Encoding.Type == encodingType);
        // One assembly with encodings in two namespaces gives two groups, and so two dictionaries.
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
            // A passed-in dictionary is reused only when it matches the assembly, the name and the
            // namespace.
            var typeDictionary = typeDictionaryCollection.FirstOrDefault(x => x.Matches(encodingAssembly, dictionaryName, encodingNamespace));

            if (typeDictionary == null)
            {
                createdNew = true;

                typeDictionary = CachedDataTypeDictionary.Create(encodingAssembly, this, encodingNamespace);
                typeDictionary.InitializeDictionary(true);
            }

            // Reused dictionaries get the type infos of the group as well, so they are filled in
            // place.
            foreach (var encodingTypeInfo in encodingGroup)
            {
                var encodingInfo = new CustomDataTypeInfo(MemberDataTypeInfo.Create(encodingTypeInfo), typeDictionary);

                typeDictionary.AddTypeInfo(encodingInfo);
            }

            //
            // 新しく作成した型ディクショナリ以外はここで終了する
            //
            if (!createdNew)
                continue;

            // Reused dictionaries are not yielded, because the caller passed them in.
            yield return typeDictionary;
        }
    }

    #endregion
}
