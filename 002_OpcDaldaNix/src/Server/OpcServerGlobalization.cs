namespace Opc.DaldaNix.Server
{
    using Opc.Ua;
    using Opc.Ua.Server;
    using Opc.DaldaNix;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    using System.Security.Cryptography.X509Certificates;
    using ResourceManager = Opc.Ua.Server.ResourceManager;

    /// <summary>Represents globalization methods for an <see cref="OpcServerBase"/> service.</summary>
    public class OpcServerGlobalization : IOpcContainer<ResourceManager>, IOpcContainer
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly Func<ResourceManager> m_resourceManagerResolver;

        // These are backup resources, to be added once `ResourceManager` is available.
        private readonly Dictionary<CultureInfo, SortedDictionary<string, string>> m_resources;

        // The lockup object for synchronizing access to shared resources.
        private readonly Object m_lockup;

        /// <summary>Initializes a new instance of the <see cref="OpcServerGlobalization"/> class.</summary>
        internal OpcServerGlobalization(Func<ResourceManager> resourceManagerResolver)
        {
            // The resolver is required, yet it may return null until the server's resource manager
            // exists; every member below handles that null.
            ArgumentGuard.NotNull(resourceManagerResolver, "resourceManagerResolver", false);

            m_resourceManagerResolver = resourceManagerResolver;
            // Holds resources added before the resource manager exists, one sorted table per
            // culture, until FlushPendingResources hands them over.
            m_resources = new Dictionary<CultureInfo, SortedDictionary<string, string>>();
            // One lock guards both the queue and every call into the resource manager, so a flush
            // cannot interleave with an add or a translation.
            m_lockup = new Object();
        }

        #region Interface: IOpcContainer<ResourceManager>

        /// <summary>Gets the native <see cref="ResourceManager"/> object.</summary>
        ResourceManager IOpcContainer<ResourceManager>.Content
        {
            // The resolver is called on every access, so this may be null before the resource
            // manager is set.
            get { return m_resourceManagerResolver(); }
        }

        /// <summary>Gets the native object.</summary>
        Object IOpcContainer.Content
        {
            get { return m_resourceManagerResolver(); }
        }

        #endregion

        #region Methods

        /// <summary>Adds the specified localized resource.</summary>
        /// <remarks>
        /// This method throws <see cref="CultureNotFoundException"/> if the string for the <paramref name="cultureName"/>
        /// is not a value in the <see cref="CultureInfo.Name"/> property.
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="cultureName"/> or <paramref name="key"/> or
        /// <paramref name="value"/> is <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public void AddResource(String cultureName, String key, String value)
        {
            // A null key fails only later, when the entry is stored in a dictionary, not at this
            // call.
            this.AddResources(cultureName, new KeyValuePair<String, String>(key, value));
        }

        /// <summary>Adds the specified localized resource.</summary>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="culture"/> or <paramref name="key"/> or
        /// <paramref name="value"/> is <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public void AddResource(CultureInfo culture, String key, String value)
        {
            this.AddResources(culture, new KeyValuePair<String, String>(key, value));
        }

        /// <summary>Adds the specified resources as string table for the specified culture to the current collection.</summary>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="cultureName"/> or <paramref name="resources"/> is <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public void AddResources(String cultureName, params KeyValuePair<String, String>[] resources)
        {
            // Only the name is checked here; null resources reach the shared overload, where
            // enumeration fails.
            ArgumentGuard.NotNull(cultureName, "cultureName");

            // When no neutral culture was specified as culture name, the specified culture name 
            // is used as is, no fall backs allowed, see also AddResources(CultureInfo, IDictionary<String, String>) method.
            CultureInfo cultureInfo = CultureInfo.GetCultureInfo(cultureName);
            // An unknown name throws CultureNotFoundException before anything is queued or added.
            this.AddResources(cultureInfo, resources);
        }

        /// <summary>Adds the specified resources as string table for the specified culture to the current collection.</summary>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="culture"/> or <paramref name="resources"/> is <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public void AddResources(CultureInfo culture, params KeyValuePair<String, String>[] resources)
        {
            // The cast only picks the IEnumerable overload; the array itself is passed through
            // unchanged.
            this.AddResources(culture, (IEnumerable<KeyValuePair<String, String>>)resources);
        }

        /// <summary>Adds the specified resources as string table for the specified culture to the current collection.</summary>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="cultureName"/> or <paramref name="resources"/> is <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public void AddResources(String cultureName, IDictionary<String, String> resources)
        {
            ArgumentGuard.NotNull(cultureName, "cultureName");

            // When no neutral culture was specified as culture name, the specified culture name 
            // is used as is, no fall backs allowed, see also AddResources(CultureInfo, IDictionary) method.
            CultureInfo cultureInfo = CultureInfo.GetCultureInfo(cultureName);
            // The cast sends the dictionary on as an IEnumerable, where it is still recognised as
            // an IDictionary and passed on without copying.
            this.AddResources(cultureInfo, (IEnumerable<KeyValuePair<String, String>>)resources);
        }

        /// <summary>Adds the specified resources as string table for the specified culture to the current collection.</summary>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="culture"/> or <paramref name="resources"/> is <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public void AddResources(CultureInfo culture, IDictionary<String, String> resources)
        {
            this.AddResources(culture, (IEnumerable<KeyValuePair<String, String>>)resources);
        }

        /// <summary>Adds the specified resources as string table for the specified culture to the current collection.</summary>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="cultureName"/> or <paramref name="resources"/> is <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public void AddResources(String cultureName, IEnumerable<KeyValuePair<String, String>> resources)
        {
            ArgumentGuard.NotNull(cultureName, "cultureName");

            // When no neutral culture was specified as culture name, the specified culture name 
            // is used as is, no fall backs allowed, see also AddResources(CultureInfo, IDictionary) method.
            CultureInfo cultureInfo = CultureInfo.GetCultureInfo(cultureName);
            this.AddResources(cultureInfo, resources);
        }

        /// <summary>Adds the specified resources as string table for the specified culture to the current collection.</summary>
        /// <exception cref="ArgumentException">
        /// The <paramref name="culture"/> is a neutral culture.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="culture"/> or <paramref name="resources"/> is <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public void AddResources(CultureInfo culture, IEnumerable<KeyValuePair<String, String>> resources)
        {
            // Neutral cultures are rejected before the lock, so a failed call never creates an
            // empty queued table.
            ArgumentGuard.NotNull(culture, "culture", false);

            // Although the interface allows neutral cultures, they are not allowed here
            // because a neutral culture falls back to the default culture, so the different
            // code pages are resolved anyway.
            if (culture.IsNeutralCulture)
            {
                throw new ArgumentException(OpcDaldaNixStatusCodes.Messages.ServerGlobalizationNeutralCultureNotAllowed);
            }

            lock (m_lockup)
            {
                // Resolved inside the lock, so the choice between queueing and adding directly
                // matches what a concurrent flush sees.
                ResourceManager resourceManager = m_resourceManagerResolver();

                // Changes are queued if the resource manager was not initialized yet.
                if (resourceManager == null)
                {
                    SortedDictionary<String, String> sortedDictionary;

                    if (!m_resources.TryGetValue(culture, out sortedDictionary))
                    {
                        sortedDictionary = new SortedDictionary<String, String>();
                        // A culture gets one queued table; later calls for the same culture merge
                        // into it.
                        m_resources.Add(culture, sortedDictionary);
                    }

                    foreach (KeyValuePair<String, String> entry in resources)
                    {
                        // The indexer overwrites, so a duplicate key keeps the last value, both
                        // within one call and across calls.
                        sortedDictionary[entry.Key] = entry.Value;
                    }
                }
                else
                {
                    // The method 'ResourceManager.Add' is able to handle IDictionary only, not 
                    // a general IEnumerable. Buf there is an optimized alternative for dictionaries:
                    IDictionary<String, String> stringTable = resources as IDictionary<String, String>;

                    // Non-dictionary input is copied; on duplicate keys the last one wins, as in
                    // the queued path.
                    if (stringTable == null)
                    {
                        stringTable = new Dictionary<String, String>();

                        foreach (KeyValuePair<String, String> entry in resources)
                        {
                            stringTable[entry.Key] = entry.Value;
                        }
                    }

                    // The culture name is used because the culture could be normalized within the resource manager 
                    // to a better culture.
                    resourceManager.Add(culture.Name, stringTable);
                }
            }
        }

        /// <summary>Adds the resource set for the specified culture to the current collection.</summary>
        /// <exception cref="ArgumentException">
        /// The <paramref name="cultureName"/> is an unknown culture name or the
        /// <paramref name="resourceManager"/> does not have an resource set for the culture.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="cultureName"/> or <paramref name="resourceManager"/> is <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public void AddResources(String cultureName, System.Resources.ResourceManager resourceManager)
        {
            // Null here throws ArgumentNullException before the culture lookup.
            ArgumentGuard.NotNull(cultureName, "cultureName");

            // When no neutral culture was specified as culture name, the specified culture name 
            // is used as is, no fall backs allowed, see also AddResources(CultureInfo, ResourceManager) method.
            CultureInfo culture = CultureInfo.GetCultureInfo(cultureName);
            AddResources(culture, resourceManager);
        }

        /// <summary>Adds the resource set for the specified culture to the current collection.</summary>
        /// <exception cref="ArgumentException">
        /// The <paramref name="resourceManager"/> does not have an resource set for the culture.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="culture"/> or <paramref name="resourceManager"/> is
        /// <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public void AddResources(CultureInfo culture, System.Resources.ResourceManager resourceManager)
        {
            ArgumentGuard.NotNull(culture, "culture", false);
            // Both arguments are checked before any resource lookup.
            ArgumentGuard.NotNull(resourceManager, "resourceManager", false);

            // Resource sets are only available when managed resources are compiled into an assembly.
            ResourceSet resourceSet = resourceManager.GetResourceSet(culture, createIfNotExists: true, tryParents: false);

            // With tryParents false, only a set loaded or present for exactly this culture
            // counts; parent cultures are never used.
            if (resourceSet == null)
            {
                throw new ArgumentException(OpcDaldaNixStatusCodes.Messages.ServerGlobalizationResourceMaganerHasNoResourceSet);
            }

            // Create string table from resource set.
            IDictionaryEnumerator resourceEnumerator = resourceSet.GetEnumerator();
            Dictionary<String, String> stringTable = new Dictionary<String, String>();

            while (resourceEnumerator.MoveNext())
            {
                String key = resourceEnumerator.Key as String;

                // Entries with non-string keys or values, such as images or streams, are skipped
                // silently.
                if (key != null)
                {
                    String value = resourceEnumerator.Value as String;

                    if (value != null)
                    {
                        stringTable[key] = value;
                    }
                }
            }

            // Goes through the neutral-culture check and the queue-or-add logic like every other
            // overload.
            this.AddResources(culture, stringTable);
        }

        /// <summary>
        /// Translates the <see cref="ServiceResult.LocalizedText"/> of the
        /// specified <see cref="OpcResult"/> to preferred locale of the host.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="context"/> is a <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public OpcResult Translate(OpcContext context, OpcResult result)
        {
            ArgumentGuard.NotNull(context, "context", false);

            lock (m_lockup)
            {
                ResourceManager resourceManager = m_resourceManagerResolver();

                // Without a resource manager the result is returned as passed in, untranslated.
                if (resourceManager != null) // do nothing if resource manager is not yet set
                {
                    IList<String> list = context.PreferredLocales;
                    // A null result becomes a null ServiceResult via ContentOrDefault before
                    // translation.
                    result = (OpcResult)resourceManager.Translate(list, OpcContainerExtensions.ContentOrDefault<ServiceResult>(result));
                }
            }

            return result;
        }

        /// <summary>
        /// Translates the specified <see cref="LocalizedText"/>
        /// to preferred locale of the host.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="context"/> is a <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public OpcText Translate(OpcContext context, OpcText text)
        {
            ArgumentGuard.NotNull(context, "context", false);

            lock (m_lockup)
            {
                ResourceManager resourceManager = m_resourceManagerResolver();

                // Without a resource manager the text is returned as passed in.
                if (resourceManager != null) // do nothing if resource manager is not yet set
                {
                    IList<String> list = context.PreferredLocales;
                    text = (OpcText)resourceManager.Translate(list, OpcContainerExtensions.ContentOrDefault<LocalizedText>(text));
                }
            }

            return text;
        }

        /// <summary>Translates a message to the preferred locale of the host.</summary>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="context"/> is a <b>null</b> reference (<i>Nothing</i> in Visual Basic).
        /// </exception>
        public OpcText Translate(OpcContext context, String key, String message, params Object[] arguments)
        {
            ArgumentGuard.NotNull(context, "context", false);

            // Unlike the other overloads, this returns null, not the message, when no resource
            // manager is set.
            OpcText text = null;

            lock (m_lockup)
            {
                ResourceManager resourceManager = m_resourceManagerResolver();

                if (resourceManager != null) // do nothing if resource manager is not yet set
                {
                    IList<String> list = context.PreferredLocales;
                    text = (OpcText)resourceManager.Translate(list, key, message, arguments);
                }
            }

            return text;
        }

        /// <summary>Adds the queued resources to the resource manager.</summary>
        internal void FlushPendingResources(ResourceManager resourceManager)
        {
            lock (m_lockup)
            {
                // The resolved resource manager is preferred over the specified one.
                resourceManager = m_resourceManagerResolver() ?? resourceManager;

                // With no manager either way the queue is kept for a later flush.
                if (resourceManager != null)
                {
                    foreach (KeyValuePair<CultureInfo, SortedDictionary<String, String>> resourceSet in m_resources)
                    {
                        resourceManager.Add(resourceSet.Key.Name, resourceSet.Value);
                    }

                    // Cleared only after every table was added, so queued resources are added
                    // exactly once per flush.
                    m_resources.Clear();
                }
            }
        }

        #endregion
    }
}
