/*
 * Wraps a stack ApplicationDescription and exposes its string fields as typed values. Discovery
 * URLs are parsed once in the constructor, while the other URI properties parse on each read and
 * return null when the text is not an absolute URI. The name is cached as OpcText and rebuilt
 * whenever the wrapped LocalizedText no longer equals the cached one.
 */
#pragma warning disable CS1591

using System;
using System.Diagnostics;

using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Name = {Name}")]
    public class OpcApplicationDescription
        : IOpcContainer<ApplicationDescription>, IOpcContainer
    {
        private ApplicationDescription _application;
        private UriCollection _urls;
        private OpcText _name;

        internal OpcApplicationDescription(ApplicationDescription application)
        {
            // A null description is rejected; the wrapped object is kept by reference.
            ArgumentGuard.NotNull(application, ResourceStringCache.Lookup(414809105), false);

            _application = application;
            _urls = new UriCollection();

            // Entries that are not absolute URIs are dropped silently, so DiscoveryUrls can hold
            // fewer items than the source, and later changes to the source list are not reflected.
            foreach (string url in application.DiscoveryUrls)
            {
                if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                {
                    _urls.Add(uri);
                }
            }
        }

        ApplicationDescription IOpcContainer<ApplicationDescription>.Content => _application;

        object IOpcContainer.Content => _application;

        public Uri DiscoveryProfileUri
        {
            get
            {
                if (Uri.TryCreate(_application.DiscoveryProfileUri, UriKind.Absolute, out Uri uri))
                {
                    return uri;
                }
                return null;
            }
        }

        public UriCollection DiscoveryUrls => _urls;

        public Uri GatewayServerUri
        {
            get
            {
                if (Uri.TryCreate(_application.GatewayServerUri, UriKind.Absolute, out Uri uri))
                {
                    return uri;
                }
                return null;
            }
        }

        public OpcText Name
        {
            get
            {
                // Compares the cached text's content with the current ApplicationName, so a
                // changed name in the wrapped description produces a new OpcText on the next read.
                if (OpcContainerExtensions.ContentOrDefault<LocalizedText>(_name) != _application.ApplicationName)
                {
                    _name = (OpcText)_application.ApplicationName;
                }

                return _name;
            }
        }

        public Uri ProductUri
        {
            get
            {
                if (Uri.TryCreate(_application.ProductUri, UriKind.Absolute, out Uri uri))
                {
                    return uri;
                }
                return null;
            }
        }

        /// <summary>
        /// Plain enum cast that keeps the numeric value of the stack's ApplicationType.
        /// </summary>
        public OpcApplicationType Type => (OpcApplicationType)_application.ApplicationType;

        public Uri Uri
        {
            get
            {
                if (Uri.TryCreate(_application.ApplicationUri, UriKind.Absolute, out Uri uri))
                {
                    return uri;
                }
                return null;
            }
        }
    }
}
