using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents a relative OPC path. An OPC path is composed of optional OPC path elements that point to a child node or property.
    /// </summary>
    public class OpcRelativePath : IOpcContainer<Opc.Ua.RelativePath>, IEnumerable<OpcRelativePathElement> {
        
        /// <summary>
        /// Every public element view is rebuilt from this native list on each access, so the list
        /// is the single source of truth for the path.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly Opc.Ua.RelativePath content;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcRelativePath"/> class specified by a collection of path element names.
        /// </summary>
        /// <param name="pathElements">The path element names.</param>
        public OpcRelativePath(IEnumerable<string> pathElements) : this() {
            ArgumentGuard.NotNull(pathElements, nameof(pathElements), true);

            // Each name becomes an element that follows hierarchical references forward with
            // subtypes included; a null sequence is rejected before any element is added.
            this.content.Elements.AddRange(
                from pathElementName in pathElements
                let pathElement = new OpcRelativePathElement((OpcName)pathElementName)
                select OpcContainerExtensions.ContentOrDefault<Opc.Ua.RelativePathElement>(pathElement));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcRelativePath"/> class specified by a collection of path element names.
        /// </summary>
        /// <param name="pathElements">The path element names.</param>
        public OpcRelativePath(params string[] pathElements) : this((IEnumerable<string>)pathElements) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcRelativePath"/> class specified by a collection of path element names.
        /// </summary>
        /// <param name="pathElements">The path element names.</param>
        public OpcRelativePath(IEnumerable<OpcName> pathElements) : this() {
            ArgumentGuard.NotNull(pathElements, nameof(pathElements), true);

            this.content.Elements.AddRange(
                from pathElementName in pathElements
                let pathElement = new OpcRelativePathElement(pathElementName)
                select OpcContainerExtensions.ContentOrDefault<Opc.Ua.RelativePathElement>(pathElement));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcRelativePath"/> class specified by a collection of path element names.
        /// </summary>
        /// <param name="pathElements">The path element names.</param>
        public OpcRelativePath(params OpcName[] pathElements) : this((IEnumerable<OpcName>)pathElements) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcRelativePath"/> class specified by a collection of path elements.
        /// </summary>
        /// <param name="pathElements">A collection of path elements.</param>
        public OpcRelativePath(IEnumerable<OpcRelativePathElement> pathElements) : this() {
            // A null element in the sequence is stored as whatever ContentOrDefault yields for
            // null, not skipped.
            ArgumentGuard.NotNull(pathElements, nameof(pathElements), true);

            this.content.Elements.AddRange(
                from pathElement in pathElements
                select OpcContainerExtensions.ContentOrDefault<Opc.Ua.RelativePathElement>(pathElement));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcRelativePath"/> class specified by a collection of path elements.
        /// </summary>
        /// <param name="pathElements">A collection of path elements.</param>
        public OpcRelativePath(params OpcRelativePathElement[] pathElements) : this((IEnumerable<OpcRelativePathElement>)pathElements) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcRelativePath"/> class.
        /// </summary>
        internal OpcRelativePath() : this(new Opc.Ua.RelativePath()) { }

        /// <summary>
        /// Wraps the given native path without copying it, so later changes to that path show
        /// through this instance.
        /// </summary>
        internal OpcRelativePath(Opc.Ua.RelativePath content) {
            ArgumentGuard.NotNull(content, nameof(content), false);
            this.content = content;
        }

        /// <summary>
        /// Returns a fresh wrapper on every call, so two reads of the same index give distinct but
        /// equivalent objects.
        /// </summary>
        public OpcRelativePathElement this[Int32 index] => new OpcRelativePathElement(this.content.Elements[index]);


        Opc.Ua.RelativePath IOpcContainer<Opc.Ua.RelativePath>.Content => this.content;

        Object IOpcContainer.Content => this.content;

        public Int32 Length => this.content.Elements.Count;


        /// <summary>
        /// Null entries in the array are skipped, so Combine(a, null, b) yields the elements of a
        /// followed by b. The native element objects are shared with the source paths, not cloned.
        /// </summary>
        public static OpcRelativePath Combine(params OpcRelativePath[] paths) {
            ArgumentGuard.NotNull(paths, nameof(paths), true);

            var path = new Opc.Ua.RelativePath();
            var pathElements = path.Elements;

            for (Int32 i = 0; i < paths.Length; i++) {
                var instancePath = paths[i];

                if (instancePath == null) {
                    continue;
                }

                pathElements.AddRange(instancePath.content.Elements);
            }

            return new OpcRelativePath(path);
        }


        /// <summary>
        /// Parses the text syntax without a type table, so reference type names are resolved only
        /// against the known reference types; any parser error surfaces as FormatException with the
        /// cause kept as the inner exception.
        /// </summary>
        public static OpcRelativePath Parse(String value) {
            ArgumentGuard.NotNull(value, nameof(value));


            var pathElements = new List<OpcRelativePathElement>();
            var pathFormatter = default(Opc.Ua.RelativePathFormatter);

            try {
                pathFormatter = Opc.Ua.RelativePathFormatter.Parse(value);
            }
            catch (Exception ex) {
                throw new FormatException("Invalid path format.", ex);
            }

            foreach (var pathElement in pathFormatter.Elements) {
                pathElements.Add(new OpcRelativePathElement(pathElement));
            }

            return new OpcRelativePath(pathElements);
        }

        /// <summary>
        /// Resolves reference type names through the context's type table, which allows
        /// server-specific reference types that the context-free overload cannot map.
        /// </summary>
        public static OpcRelativePath Parse(OpcContext context, String value) {
            ArgumentGuard.NotNull(context, nameof(context), false);
            ArgumentGuard.NotNull(value, nameof(value));

            var path = default(Opc.Ua.RelativePath);

            try {
                path = Opc.Ua.RelativePath.Parse(value, OpcContainerExtensions.ContentOrDefault<Opc.Ua.ISystemContext>(context).TypeTable);
            }
            catch (Exception ex) {
                throw new FormatException("Invalid path format.", ex);
            }

            return new OpcRelativePath(path);
        }

        /// <summary>
        /// Returns false instead of throwing for both null and malformed input, because every
        /// exception from Parse is caught.
        /// </summary>
        public static Boolean TryParse(String value, out OpcRelativePath path) {
            path = null;

            try {
                path = Parse(value);
            }
            catch {
                // Ignore parsing error. The out parameter path indicates
                // whether the value could be parsed correctly.
            }

            return path != null;
        }

        public static Boolean TryParse(OpcContext context, String value, out OpcRelativePath path) {
            path = null;

            try {
                path = Parse(context, value);
            }
            catch {
                // Ignore parsing error. The out parameter path indicates
                // whether the value could be parsed correctly.
            }

            return path != null;
        }


        /// <summary>
        /// Deferred: elements are wrapped lazily, so changes to the underlying list during
        /// enumeration affect the iteration.
        /// </summary>
        public IEnumerator<OpcRelativePathElement> GetEnumerator() {
            return this.content.Elements.Select(e => new OpcRelativePathElement(e)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Returns a <see cref="System.String"></see> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"></see> that represents this instance.</returns>
        public override String ToString() {
            // Goes through the formatter elements so that hierarchical and aggregate references
            // are printed in their short forms instead of as named types.
            var pathFormatter = new Opc.Ua.RelativePathFormatter();
            var pathFormatterElements = pathFormatter.Elements;

            foreach (var pathElement in this) {
                pathFormatterElements.Add(pathElement.ToFormatterElement());
            }

            return pathFormatter.ToString();
        }

        /// <summary>Returns a <see cref="System.String"></see> that represents this instance.</summary>
        /// <param name="context"/>
        /// <returns>A <see cref="System.String"></see> that represents this instance.</returns>
        public String ToString(OpcContext context) {
            ArgumentGuard.NotNull(context, nameof(context), false);

            // An empty context has no type table to format with, so the context-free form is used
            // instead.
            if (context == OpcContext.Empty) {
                return this.ToString();
            }

            return this.content.Format(OpcContainerExtensions.ContentOrDefault<Opc.Ua.ISystemContext>(context).TypeTable);
        }


        /// <summary>
        /// Returns a new list holding the same element objects, so adding or removing elements does
        /// not affect this path, while changing an element does.
        /// </summary>
        internal Opc.Ua.RelativePath ToNativePath() {
            var content = new Opc.Ua.RelativePath();
            content.Elements.AddRange(this.content.Elements);
            return content;
        }

    }
}
