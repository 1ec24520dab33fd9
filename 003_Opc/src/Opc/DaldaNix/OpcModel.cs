/*
 * Wraps one model table entry from an OPC UA nodeset export and derives a display name, a Uri and
 * a Version from its text fields once, in the constructor. The constructor also wraps each
 * required model entry as its own OpcModel, so the dependency tree is built eagerly. Name and
 * version fall back on the parsed URI when their own fields are missing or unusable, while
 * UriValue and VersionValue keep returning the raw strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Opc.Ua.Export;

namespace Opc.DaldaNix {

        /// Represents an OPC model.
        [DebuggerDisplay("Model = {Name}, Uri = {UriValue}, Version = {VersionValue}")]
        public class OpcModel : IOpcContainer<ModelTableEntry>, IOpcContainer {

                internal OpcModel(ModelTableEntry content) {

                        this.entry = content;

                        // A null, relative or malformed ModelUri leaves uri null; the two helpers
                        // below then work from the raw string or yield a default.
                        if (Uri.TryCreate(content.ModelUri, UriKind.Absolute, out Uri uri)) {
                                this.uri = uri;
                        }

                        // ToArray makes the lazy iterator run now, so each required entry and,
                        // recursively, its own required entries are wrapped during construction.
                        this.requiredModels = new OpcReadOnlyModelCollection(ToModels(content.RequiredModel).ToArray());
                        this.name = OpcModel.ResolveName(uri, content.ModelUri);
                        this.version = OpcModel.ParseVersion(uri, content.Version);
                }

                ModelTableEntry IOpcContainer<ModelTableEntry>.Content {

                        get {
                                return entry;
                        }
                }

                Object IOpcContainer.Content {

                        get {
                                return entry;
                        }
                }

                /// Gets the name of the model.
                public String Name {

                        get {
                                return name;
                        }
                }

                /// Gets the publication date of the model.
                public DateTime? PublicationDate {

                        get {
                                // The entry's date is a value type that always holds something, so
                                // only the specified flag tells a given date from an unset one.
                                if (entry.PublicationDateSpecified) {
                                        return entry.PublicationDate;
                                }

                                return null;
                        }
                }

                /// Gets a collection of required OPC models to address an OPC address space.
                public OpcReadOnlyModelCollection RequiredModels {

                        get {
                                return requiredModels;
                        }
                }

                /// Gets the uri representation of the OPC model.
                public Uri Uri {

                        get {
                                return uri;
                        }
                }

                /// Gets the uri representation of the OPC model as a System.String value.
                public String UriValue {

                        get {
                                return entry.ModelUri;
                        }
                }

                /// Gets the version of the model.
                public Version Version {

                        get {
                                return version;
                        }
                }

                /// Gets the version of the model as a System.String value.
                public String VersionValue {

                        get {
                                // Prefers the raw text; when that is null it falls back to the
                                // parsed version, which is never null, so the result is at least
                                // "0.0". An empty raw string is returned unchanged.
                                return entry.Version ?? version?.ToString();
                        }
                }

                private readonly ModelTableEntry entry;
                private readonly String name;
                private readonly OpcReadOnlyModelCollection requiredModels;
                private readonly Uri uri;
                private readonly Version version;

                private static IEnumerable<OpcModel> ToModels(ModelTableEntry[] requiredModels) {

                        foreach (var requiredModel in requiredModels) {
                                yield return new OpcModel(requiredModel);
                        }
                }

                /// <summary>
                /// Turns the URI's local path, or the raw string when no Uri was parsed, into
                /// title-like words: each character that is not a letter, digit or whitespace
                /// becomes a space and starts a new word whose first character is upper-cased. For
                /// example "/ua/my-model/" becomes " Ua My Model " and then "Ua My Model" after
                /// trimming. Null in both inputs returns null.
                /// </summary>
                private static String ResolveName(Uri uri, String modelUriString) {

                        var localPath = uri?.LocalPath ?? modelUriString;

                        if (localPath != null) {

                                var character = '\0';
                                var index = 0;
                                var isFirstCharacter = true;
                                var localPathBuilder = new StringBuilder(localPath.Length);

                                for (index = 0; index < localPath.Length; index++) {

                                        character = localPath[index];

                                        if (Char.IsLetter(character) || Char.IsNumber(character) || Char.IsWhiteSpace(character)) {

                                                if (isFirstCharacter) {
                                                        character = Char.ToUpperInvariant(character);
                                                }

                                                localPathBuilder.Append(character);

                                                isFirstCharacter = false;
                                        }
                                        else {

                                                localPathBuilder.Append(' ');

                                                isFirstCharacter = true;
                                        }
                                }

                                localPath = localPathBuilder.ToString().Trim();

                                // Raises the first character again after trimming, because a
                                // leading whitespace character is kept and clears the new-word
                                // flag, so " abc" leaves the loop as " abc" and ends as "Abc". A
                                // path of only separators ends up empty.
                                if (localPath.Length > 0) {
                                        localPath = Char.ToUpperInvariant(localPath[0]) + localPath.Substring(1);
                                }
                        }

                        return localPath;
                }

                private static Version ParseVersion(Uri uri, String versionString) {

                        var version = new Version();

                        if (String.IsNullOrEmpty(versionString)) {
                                // Without a version string, the last segment of the URI path is
                                // tried instead; a path ending in '/' gives an empty segment,
                                // which leaves the default Version() of 0.0.
                                versionString = uri?.AbsolutePath.Split('/').LastOrDefault()?.ToLowerInvariant()?.TrimStart();
                        }

                        if (!String.IsNullOrEmpty(versionString)) {

                                var versionBuilder = new StringBuilder(versionString.Length);

                                foreach (var character in versionString) {

                                        // Only digits and dots survive, e.g. "v1.04" becomes
                                        // "1.04", which Version.TryParse reads as 1.4; a single
                                        // number such as "2" fails to parse and leaves 0.0.
                                        if (Char.IsNumber(character) || character == '.') {
                                                versionBuilder.Append(character);
                                        }
                                }

                                if (Version.TryParse(versionBuilder.ToString(), out var parsedVersion)) {
                                        version = parsedVersion;
                                }
                        }

                        return version;
                }
        }
}
