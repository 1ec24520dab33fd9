/*
 * Builds a data type system for one AppDomain and one encoding type, and gets its dictionaries by
 * reflecting over the domain's user assemblies. GetDictionaryData groups each assembly's data
 * types by dictionary namespace. The four GetDictionaryCore lookups ask the base cache first. If
 * dynamic type registration is on and caching has not completed, they scan those groups and create
 * and register OpcAssemblyDataTypeDictionary instances on demand. RetrieveDictionariesCore walks
 * every group at once, fills the dictionaries with OpcReflectedDataTypeInfo entries and yields
 * only the dictionaries it had to create. Create is the public entry point; it derives the node id
 * and name from the domain's friendly name and the encoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Opc.DaldaNix
{
  internal class OpcAppDomainDataTypeSystem : OpcReflectedDataTypeSystem
  {
    /// <summary>
    /// Private, so instances come only from Create, which computes the id and name before this
    /// constructor runs.
    /// </summary>
    private OpcAppDomainDataTypeSystem(AppDomain domain, OpcNodeId nodeId, OpcName name, OpcEncodingType encodingType)
      : base(nodeId, name, encodingType)
    {
      Guard.NotNull(domain, nameof(domain));

      Domain = domain;
    }

    public AppDomain Domain { get; }

    /// <summary>
    /// Both the id and the name depend only on the domain's FriendlyName and the encoding type, so
    /// two calls with the same pair give equal ids and names.
    /// </summary>
    public static OpcAppDomainDataTypeSystem Create(AppDomain domain, OpcEncodingType encodingType)
    {
      OpcNodeId id = GetNodeId(domain, encodingType);
      string name = GetName(domain, encodingType);

      return new OpcAppDomainDataTypeSystem(domain, id, (OpcName)name, encodingType);
    }

    /// <summary>
    /// For a domain named Host, the result is "AppDom@Host@" followed by the encoding type's text;
    /// a null domain gives "AppDom@@" followed by that text.
    /// </summary>
    public static string GetName(AppDomain domain, OpcEncodingType encodingType)
    {
      string domainName = domain?.FriendlyName ?? string.Empty;

      return $"AppDom@{domainName}@{encodingType}";
    }

    public static OpcNodeId GetNodeId(AppDomain domain, OpcEncodingType encodingType)
    {
      string domainName = domain?.FriendlyName ?? string.Empty;

      return new OpcNodeId($"appdom://{domainName}/{encodingType}");
    }

    /// <summary>
    /// The text matches either a definition's name or its namespace value. Several definitions in
    /// one assembly can match; each of them is registered and the first is returned. The scan stops
    /// after the first assembly that had any match.
    /// </summary>
    protected override OpcDataTypeDictionary GetDictionaryCore(string dictionaryNameOrNamespace)
    {
      OpcDataTypeDictionary result = null;
      OpcEncodingType encoding = this.EncodingType;

      // The base lookup runs only when the cache holds dictionaries; otherwise result stays null
      // and the reflection scan decides.
      if (this.HasCachedDictionaries)
      {
        result = base.GetDictionaryCore(dictionaryNameOrNamespace);
      }

      // The lazy scan runs only when dynamic registration is on, the cache missed, and caching has
      // not been marked complete.
      if (OpcAutomatism.UseDynamicTypeRegistration && result == null && !this.HasCachingCompleted)
      {
        foreach ((Assembly assembly, (OpcName name, OpcNodeId id, OpcNamespace @namespace, Type[] types)[] definitions) in this.GetDictionaryData())
        {
          foreach ((OpcName name, OpcNodeId id, OpcNamespace @namespace, Type[] types) in definitions)
          {
            if ((OpcName)dictionaryNameOrNamespace == name || dictionaryNameOrNamespace == @namespace.Value)
            {
              var reflectedDictionary = new OpcAssemblyDataTypeDictionary(assembly, this, id, name, @namespace);

              if (result == null)
              {
                result = reflectedDictionary;
              }

              this.AddDictionary(reflectedDictionary);
            }
          }

          if (result != null)
          {
            break;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Same flow as the string overload, except that a definition matches only by name.
    /// </summary>
    protected override OpcDataTypeDictionary GetDictionaryCore(OpcName dictionaryName)
    {
      OpcDataTypeDictionary result = null;
      OpcEncodingType encoding = this.EncodingType;

      if (this.HasCachedDictionaries)
      {
        result = base.GetDictionaryCore(dictionaryName);
      }

      if (OpcAutomatism.UseDynamicTypeRegistration && result == null && !this.HasCachingCompleted)
      {
        foreach ((Assembly assembly, (OpcName name, OpcNodeId id, OpcNamespace @namespace, Type[] types)[] definitions) in this.GetDictionaryData())
        {
          foreach ((OpcName name, OpcNodeId id, OpcNamespace @namespace, Type[] types) in definitions)
          {
            if (dictionaryName == name)
            {
              var reflectedDictionary = new OpcAssemblyDataTypeDictionary(assembly, this, id, name, @namespace);

              if (result == null)
              {
                result = reflectedDictionary;
              }

              this.AddDictionary(reflectedDictionary);
            }
          }

          if (result != null)
          {
            break;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Unlike the name lookups, this one creates and registers at most one dictionary: the inner
    /// break ends the assembly at its first namespace match and the outer break ends the scan.
    /// </summary>
    protected override OpcDataTypeDictionary GetDictionaryCore(OpcNamespace dictionaryNamespace)
    {
      OpcDataTypeDictionary result = null;
      OpcEncodingType encoding = this.EncodingType;

      if (this.HasCachedDictionaries)
      {
        result = base.GetDictionaryCore(dictionaryNamespace);
      }

      if (OpcAutomatism.UseDynamicTypeRegistration && result == null && !this.HasCachingCompleted)
      {
        foreach ((Assembly assembly, (OpcName name, OpcNodeId id, OpcNamespace @namespace, Type[] types)[] definitions) in this.GetDictionaryData())
        {
          foreach ((OpcName name, OpcNodeId id, OpcNamespace @namespace, Type[] types) in definitions)
          {
            if (dictionaryNamespace == @namespace)
            {
              result = new OpcAssemblyDataTypeDictionary(assembly, this, id, name, @namespace);

              this.AddDictionary(result);

              break;
            }
          }

          if (result != null)
          {
            break;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// The id is known only after a dictionary is built, so every definition of each scanned
    /// assembly is built and registered, not just the match. The scan stops after the assembly that
    /// contains the match. If nothing matches, every assembly's dictionaries are registered and
    /// null is returned.
    /// </summary>
    protected override OpcDataTypeDictionary GetDictionaryCore(OpcNodeId dictionaryNodeId)
    {
      OpcDataTypeDictionary result = null;
      OpcEncodingType encoding = this.EncodingType;

      if (this.HasCachedDictionaries)
      {
        result = base.GetDictionaryCore(dictionaryNodeId);
      }

      if (OpcAutomatism.UseDynamicTypeRegistration && result == null && !this.HasCachingCompleted)
      {
        foreach ((Assembly assembly, (OpcName name, OpcNodeId id, OpcNamespace @namespace, Type[] types)[] definitions) in this.GetDictionaryData())
        {
          foreach ((OpcName name, OpcNodeId id, OpcNamespace @namespace, Type[] types) in definitions)
          {
            var reflectedDictionary = new OpcAssemblyDataTypeDictionary(assembly, this, id, name, @namespace);

            if (result == null && reflectedDictionary.NodeId == dictionaryNodeId)
            {
              result = reflectedDictionary;
            }

            this.AddDictionary(reflectedDictionary);
          }

          if (result != null)
          {
            break;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// This is an iterator, so nothing runs until it is enumerated. The base dictionaries are
    /// yielded first, then the reflected ones.
    /// </summary>
    protected internal override IEnumerable<OpcDataTypeDictionary> RetrieveDictionariesCore(IList<OpcDataTypeDictionary> knownDictionaries)
    {
      foreach (OpcDataTypeDictionary knownDictionary in base.RetrieveDictionariesCore(knownDictionaries))
      {
        yield return knownDictionary;
      }

      if (OpcAutomatism.UseDynamicTypeRegistration)
      {
        // Known assembly dictionaries are reused when their assembly, name and namespace all equal
        // a definition's, so no duplicate dictionary is built for that group.
        var reflectedDictionaries = knownDictionaries.OfType<OpcAssemblyDataTypeDictionary>();

        foreach ((Assembly assembly, (OpcName name, OpcNodeId id, OpcNamespace @namespace, Type[] types)[] classes) in this.GetDictionaryData())
        {
          foreach ((OpcName name, OpcNodeId id, OpcNamespace @namespace, Type[] types) in classes)
          {
            var thisAssembly = assembly;
            var thisName = name;
            var thisNamespace = @namespace;

            var reflectedDictionary = reflectedDictionaries.Where(m => m.Assembly == thisAssembly && m.Name == thisName && m.Namespace == thisNamespace).FirstOrDefault();
            var isNewDictionary = false;

            if (reflectedDictionary == null)
            {
              isNewDictionary = true;
              reflectedDictionary = new OpcAssemblyDataTypeDictionary(thisAssembly, this, id, thisName, thisNamespace);
              // A new dictionary is marked as completely cached because all of its types are added
              // right below.
              reflectedDictionary.HasCachingCompleted = true;
            }

            // Types are added to reused dictionaries as well as new ones, so every retrieval adds
            // each group's types again.
            foreach (Type type in types)
            {
              var dataTypeInfo = new OpcReflectedDataTypeInfo(OpcReflectedDataType.Define(type), reflectedDictionary);

              reflectedDictionary.AddType(dataTypeInfo);
            }

            // Only newly created dictionaries are yielded, because reused ones already came from
            // the caller's known list.
            if (isNewDictionary)
            {
              yield return reflectedDictionary;
            }
          }
        }
      }
    }

    /// <summary>
    /// Yields one entry for each user assembly that has at least one qualifying type. The entry
    /// holds the assembly with its name, id, namespace key and types for each dictionary, grouped
    /// by the namespace key of the data type id or encoding.
    /// </summary>
    private IEnumerable<(Assembly, (OpcName, OpcNodeId, OpcNamespace, Type[])[])> GetDictionaryData()
    {
      OpcEncodingType encoding = this.EncodingType;
      Assembly[] assemblies = this.Domain.GetUserAssemblies(false);

      foreach (var assembly in assemblies)
      {
        // The three maps share the same key: namespaces keeps the id namespace of the first type
        // seen, names keeps the shortest CLR namespace, and types collects every member.
        var namespaces = new Dictionary<OpcNamespace, OpcNamespace>();
        var names = new Dictionary<OpcNamespace, string>();
        var types = new Dictionary<OpcNamespace, List<Type>>();
        var classes = new List<Type>();

        foreach (Type type in assembly.TraverseTypes(OpcData.IsDataType).ToArray())
        {
          // A type of the global namespace has none (null); it counts as the empty namespace.
          string typeNamespace = type.Namespace ?? string.Empty;

          // Enums are grouped under the key returned by GetDataTypeId whatever this system's
          // encoding type is.
          if (type.IsEnum)
          {
            OpcNodeId id = type.GetDataTypeId(out OpcNamespace encSdKey);

            if (!namespaces.ContainsKey(encSdKey))
            {
              namespaces.Add(encSdKey, id.Namespace);
            }

            // The shortest namespace wins: with types in App.Model (9 characters) and
            // App.Model.Sub (13 characters), the name stays App.Model. On equal length, the first
            // one seen is kept.
            if (names.TryGetValue(encSdKey, out string sdName))
            {
              if (typeNamespace.Length < sdName.Length)
              {
                names[encSdKey] = typeNamespace;
              }
            }
            else
            {
              names.Add(encSdKey, typeNamespace);
            }

            if (types.TryGetValue(encSdKey, out var sdType))
            {
              sdType.Add(type);
            }
            else
            {
              types.Add(encSdKey, new List<Type> { type });
            }
          }
          else
          {
            OpcEncoding[] knownEncodings = type.GetEncodings();

            foreach (OpcEncoding knownEncoding in knownEncodings)
            {
              OpcNamespace ptEncSdKey = knownEncoding.Namespace;

              // A non-enum type joins a group once for each of its encodings whose type equals
              // this system's; other encodings are skipped.
              if (knownEncoding.Type == encoding)
              {
                if (!namespaces.ContainsKey(ptEncSdKey))
                {
                  namespaces.Add(ptEncSdKey, knownEncoding.Id.Namespace);
                }

                if (names.TryGetValue(ptEncSdKey, out string ptName))
                {
                  if (typeNamespace.Length < ptName.Length)
                  {
                    names[ptEncSdKey] = typeNamespace;
                  }
                }
                else
                {
                  names.Add(ptEncSdKey, typeNamespace);
                }

                if (types.TryGetValue(ptEncSdKey, out var ptType))
                {
                  ptType.Add(type);
                }
                else
                {
                  types.Add(ptEncSdKey, new List<Type> { type });
                }
              }
            }
          }
        }

        // The maps are always filled together, so both counts are zero exactly when the assembly
        // had no qualifying types. Each group's name comes from its id namespace applied to the
        // shortest CLR namespace, and its id from the key's value.
        if (names.Count > 0 && types.Count > 0)
        {
          (OpcName name, OpcNodeId id, OpcNamespace @namespace, Type[] types)[] data
            = (from item in names
               let ns = namespaces[item.Key]
               let name = ns.GetName(item.Value)
               let id = ns.GetId(item.Key.Value)
               select (name, id, @namespace: item.Key, types: types[item.Key].ToArray())).ToArray();

          yield return (assembly, data);
        }
      }
    }
  }
}
