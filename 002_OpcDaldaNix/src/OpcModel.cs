using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents an OPC UA model that is a part of the current address space.
    /// </summary>
    [DebuggerDisplay("Model = {Name}, Uri = {UriValue}, Version = {VersionValue}")]
    public partial class OpcModel : IOpcContainer<Ua.Export.ModelTableEntry>
    {
        private readonly Ua.Export.ModelTableEntry modelEntry;

        private readonly String displayName;

        private readonly OpcReadOnlyModelCollection requiredModelCollection;

        private readonly Uri modelUri;

        private readonly Version parsedVersion;

        internal OpcModel(Ua.Export.ModelTableEntry model)
        {
            modelEntry = model;

            Uri modelUri;
            // An invalid or relative model URI leaves the Uri field null; the raw string stays
            // reachable through UriValue.
            if (Uri.TryCreate(modelEntry.ModelUri, UriKind.Absolute, out modelUri))
                this.modelUri = modelUri;

            // Required models are materialized once here, so later changes to the entry's
            // RequiredModel array are not reflected in RequiredModels.
            requiredModelCollection = new OpcReadOnlyModelCollection(CreateRequiredModels(modelEntry.RequiredModel).ToArray());
            // The display name is built from the original string when the URI could not be parsed,
            // so Name is null only when ModelUri itself is null.
            displayName = BuildDisplayName(modelUri, modelEntry.ModelUri);
            // When the entry carries no version, the version is taken from the last path segment
            // of the parsed URI.
            parsedVersion = ParseVersion(modelUri, modelEntry.Version);
        }

        Ua.Export.ModelTableEntry IOpcContainer<Ua.Export.ModelTableEntry>.Content
        {
            get { return modelEntry; }
        }

        Object IOpcContainer.Content
        {
            get { return modelEntry; }
        }

        /// <summary>
        ///   Gets the name of the OPC UA model specified by the current <see cref="OpcModel" /> object.
        /// </summary>
        /// <value>
        ///   The name of the OPC UA model specified by the current <see cref="OpcModel" /> object.
        /// </value>
        public String Name
        {
            get { return displayName; }
        }

        /// <summary>
        ///   Gets the OPC UA model publication date specified by the current <see cref="OpcModel" /> object.
        /// </summary>
        /// <value>
        ///   The OPC UA model publication date specified by the current <see cref="OpcModel" />
        ///   object; <see langword="null" /> if the publication date is not specified.
        /// </value>
        public DateTime? PublicationDate
        {
            get { return (modelEntry.PublicationDateSpecified ? modelEntry.PublicationDate : null); }
        }

        /// <summary>
        ///   Gets a read-only collection of other OPC UA models the OPC UA model specified by the
        ///   current <see cref="OpcModel" /> object is dependent on.
        /// </summary>
        /// <value>
        ///   A <see cref="Opc.DaldaNix.OpcReadOnlyModelCollection" /> object instance. Each object element in the
        ///   collection specifies an OPC UA model the OPC UA model specified by the current
        ///   <see cref="OpcModel" /> object is dependent on; or an empty collection, if the OPC UA
        ///   model specified by the current <see cref="OpcModel" /> object is not dependent on other
        ///   OPC UA models.
        /// </value>
        public OpcReadOnlyModelCollection RequiredModels
        {
            get { return requiredModelCollection; }
        }

        /// <summary>
        ///   Gets the OPC UA model URI specified by the current <see cref="OpcModel" /> object.
        /// </summary>
        /// <value>
        ///   The OPC UA model URI specified by the current <see cref="OpcModel" />
        ///   object; <see langword="null" /> if the specified model URI is not a valid absolute-URI.
        /// </value>
        public Uri Uri
        {
            get { return modelUri; }
        }

        /// <summary>
        ///   Gets the OPC UA model URI specified by the current <see cref="OpcModel" /> object.
        /// </summary>
        /// <value>
        ///   The OPC UA model URI specified by the current <see cref="OpcModel" /> object.
        /// </value>
        public String UriValue
        {
            get { return modelEntry.ModelUri; }
        }

        /// <summary>
        ///   Gets the OPC UA model version specified by the current <see cref="OpcModel" /> object.
        /// </summary>
        /// <value>
        ///   The OPC UA model version specified by the current <see cref="OpcModel" />
        ///   object; an empty <see cref="Version" /> if the specified model version is not a valid
        ///   <see cref="Version" />.
        /// </value>
        public Version Version
        {
            get { return parsedVersion; }
        }

        /// <summary>
        ///   Gets the OPC UA model version specified by the current <see cref="OpcModel" /> object.
        /// </summary>
        /// <value>
        ///   The OPC UA model version specified by the current <see cref="OpcModel" /> object.
        /// </value>
        public String VersionValue
        {
            // Falls back to the parsed version text when the entry has no version string, so an
            // unparsable model yields "0.0".
            get { return modelEntry.Version ?? Version?.ToString(); }
        }

        private static IEnumerable<OpcModel> CreateRequiredModels(Ua.Export.ModelTableEntry[] modelArray)
        {
            // A null RequiredModel array yields an empty collection and null entries are skipped,
            // so RequiredModels never holds null elements.
            return from m in modelArray ?? Enumerable.Empty<Ua.Export.ModelTableEntry>()
                   where m != null
                   select new OpcModel(m);
        }

        /// <summary>
        /// Converts a URI path into a title-like name: every character that is not a letter, digit
        /// or whitespace becomes a space and the character after it is upper-cased. For example
        /// "/UA/my_model/" becomes "UA My Model".
        /// </summary>
        private static String BuildDisplayName(Uri modelUri, String modelUriValue)
        {
            // LocalPath is preferred so that scheme and host do not appear in the name; the raw
            // string is used only when no absolute URI exists.
            String modelName = modelUri?.LocalPath ?? modelUriValue;
            if (modelName != null)
            {
                var modelNameBuilder = new System.Text.StringBuilder(modelName.Length);
                // Starts as true so the first kept character is upper-cased as well.
                Boolean isSpaceRequired = true;
                for (Int32 i = 0; i < modelName.Length; i++)
                {
                    Char modelNameChar = modelName[i];
                    if (Char.IsLetter(modelNameChar) ||
                        Char.IsNumber(modelNameChar) ||
                        Char.IsWhiteSpace(modelNameChar))
                    {
                        if (isSpaceRequired)
                            modelNameChar = Char.ToUpperInvariant(modelNameChar);

                        modelNameBuilder.Append(modelNameChar);
                        isSpaceRequired = false;
                        continue;
                    }

                    // Each separator contributes its own space, so runs of separators produce runs
                    // of spaces; only the ends are trimmed below.
                    modelNameBuilder.Append(' ');
                    isSpaceRequired = true;
                }

                modelName = modelNameBuilder.ToString().Trim();
                // Guards against an input that consisted only of separators, which trims to an
                // empty string.
                if (modelName.Length > 0)
                    modelName = Char.ToUpperInvariant(modelName[0]) + modelName.Substring(1);
            }

            return modelName;
        }

        /// <summary>
        /// Returns an empty Version (0.0) rather than null when nothing parsable is found, so
        /// callers can always dereference Version.
        /// </summary>
        private static Version ParseVersion(Uri modelUri, String modelVersion)
        {
            Version parsedVersion = new Version();
            if (String.IsNullOrEmpty(modelVersion))
                modelVersion = modelUri?.AbsolutePath.Split('/').LastOrDefault()?.ToLowerInvariant()?.TrimStart();

            if (String.IsNullOrEmpty(modelVersion))
                return parsedVersion;

            var versionBuilder = new System.Text.StringBuilder(modelVersion.Length);
            // Keeps only digits and dots, so "v1.04" becomes "1.04" and parses as Version 1.4.
            // Input such as "1..2" still fails TryParse and yields the empty Version.
            for (Int32 i = 0; i < modelVersion.Length; i++)
            {
                Char versionChar = modelVersion[i];
                if (Char.IsNumber(versionChar) ||
                    versionChar == '.')
                    versionBuilder.Append(versionChar);
            }

            modelVersion = versionBuilder.ToString();
            if (Version.TryParse(modelVersion, out var parsedVersionValue))
                parsedVersion = parsedVersionValue;

            return parsedVersion;
        }
    }
}
