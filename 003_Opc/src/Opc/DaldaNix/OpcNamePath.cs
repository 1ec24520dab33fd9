namespace Opc.DaldaNix
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Opc.Ua;

    #endregion

    /// <summary>
    ///   Represents a OPC UA qualified name path element.
    /// </summary>
    public class OpcNamePath : IEnumerable<OpcName>, IEquatable<OpcNamePath>, IComparable, IComparable<OpcNamePath>
    {
        /// <summary>
        /// Elements are kept in a private array that is never handed out; ToArray returns a copy,
        /// so a path cannot be changed after construction.
        /// </summary>
        private readonly OpcName[] pathElements;

        /// <summary>
        /// Created on first use of Empty, without a lock; two threads can each build one, and that
        /// is harmless because an empty path is immutable.
        /// </summary>
        private static OpcNamePath empty;

        /// <summary>
        ///   Initializes a new instance of this class using the specified
        ///   parameters.
        /// </summary>
        /// <param name="pathElements">
        ///   An array of strings that contains the path elements.
        /// </param>
        public OpcNamePath(params string[] pathElements)
            : this(pathElements.AsEnumerable())
        {
        }

        /// <summary>
        ///   Initializes a new instance of this class using the specified
        ///   parameters.
        /// </summary>
        /// <param name="pathElements">
        ///   An array of <see cref="Opc.DaldaNix.OpcName"/> that contains the
        ///   path elements.
        /// </param>
        public OpcNamePath(params OpcName[] pathElements)
            : this(pathElements.AsEnumerable())
        {
        }

        /// <summary>
        ///   Initializes a new instance of this class using the specified
        ///   parameters.
        /// </summary>
        /// <param name="pathElements">
        ///   A sequence of strings that contains the path elements.
        /// </param>
        public OpcNamePath(IEnumerable<string> pathElements)
        {
            // The final argument differs from the other guards in this file; going by the name,
            // each element is checked as well as the sequence, so a null element fails here rather
            // than inside OpcName.Parse.
            Guard.ThrowIfNullDeep(pathElements, nameof(pathElements), true);

            // Each string is parsed on its own, so a malformed element throws from OpcName.Parse
            // before any path is built.
            this.pathElements = pathElements
                .Select(pathElement => OpcName.Parse(pathElement))
                .ToArray();
        }

        /// <summary>
        /// The sequence is copied into a new array, so a later change to the caller's list does not
        /// affect this path.
        /// </summary>
        public OpcNamePath(IEnumerable<OpcName> pathElements)
        {
            Guard.ThrowIfNullDeep(pathElements, nameof(pathElements), true);

            this.pathElements = pathElements.ToArray();
        }

        private OpcNamePath()
        {
            this.pathElements = Array.Empty<OpcName>();
        }

        #region ▌Properties

        // ------------------------------------------------------------------
        //  Properties
        // ------------------------------------------------------------------

        public static OpcNamePath Empty => empty ?? (
            empty = new OpcNamePath());

        /// <summary>
        ///   Gets if this is empty (i.e. has no elements).
        /// </summary>
        public bool IsEmpty
            => this.pathElements.Length == 0;

        public int Length
            => this.pathElements.Length;

        public OpcName this[int index]
            => this.pathElements[index];

        #endregion

        #region ▌Methods

        // ------------------------------------------------------------------
        //  Methods
        // ------------------------------------------------------------------

        public static OpcNamePath Combine(params OpcNamePath[] paths)
        {
            // A null array throws, but null entries in it are allowed and are skipped by the loop
            // below.
            Guard.ThrowIfNullDeep(paths, nameof(paths), false);

            var pathElements = new List<OpcName>();

            for (int i = 0; i < paths.Length; i++)
            {
                var path = paths[i];

                // Null and empty paths add nothing. If every path is null or empty, the result is
                // a new empty path, not the shared Empty instance.
                if (path == null || path.IsEmpty)
                    continue;

                pathElements.AddRange(path.pathElements);
            }

            return new OpcNamePath(pathElements);
        }

        internal QualifiedNameCollection ToQualifiedNames()
        {
            // Converts each element to the stack's QualifiedName form for stack calls that need a
            // browse path; the element order is kept.
            return new QualifiedNameCollection(this.pathElements.Select(pathElement => ContainerExtensions.GetContent<QualifiedName>(pathElement)));
        }

        public static OpcNamePath Parse(string value)
        {
            if (!TryParse(value, out var pathName))
                throw new FormatException("Invalid path format.");

            return pathName;
        }

        /// <summary>
        /// The path text is parsed by the stack's SimpleAttributeOperand browse-path parser, and
        /// each part is wrapped as an OpcName.
        /// </summary>
        public static bool TryParse(string value, out OpcNamePath path)
        {
            var qualifiedNameCollection = SimpleAttributeOperand.Parse(value);

            if (qualifiedNameCollection.Count == 0)
            {
                // A value that yields no names gives the shared Empty instance instead of a new
                // empty path.
                path = Empty;
            }
            else
            {
                path = new OpcNamePath(qualifiedNameCollection.Select(qualifiedName => new OpcName(qualifiedName)));
            }

            // Both branches assign a non-null path, so this returns true unless
            // SimpleAttributeOperand.Parse throws first.
            return path != null;
        }

        /// <inheritdoc/>
        public int CompareTo(object other)
            => this.CompareTo(other as OpcNamePath);

        /// <inheritdoc/>
        public int CompareTo(OpcNamePath other)
        {
            // A null argument sorts after this path, so non-null paths come first when sorting.
            if (other == null)
                return -1;

            // Order and equality both use the formatted text with the default culture comparison,
            // not a per-element comparison. Two paths are equal when they format to the same
            // string.
            return this.ToString().CompareTo(other.ToString());
        }

        /// <summary>
        ///   Determines if this <see cref="OpcNamePath"/> instance contains the
        ///   given path as its substring.
        /// </summary>
        /// <param name="path">
        ///   The node object reference represents the substring to seek.
        /// </param>
        /// <returns>
        ///   <c>true</c> if the specified reference is a substring of this
        ///   instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(OpcNamePath path)
        {
            Guard.ThrowIfNullDeep(path, nameof(path), false);

            // Calls the == operator, which is a text compare; equal paths count as contained in
            // each other.
            if (this == path)
                return true;

            // Plain substring check on the formatted text, so a match can begin or end part way
            // through an element name.
            return this.ToString().Contains(path.ToString());
        }

        /// <inheritdoc/>
        public override bool Equals(object other)
            => this.Equals(other as OpcNamePath);

        /// <inheritdoc/>
        public bool Equals(OpcNamePath other)
            => this.CompareTo(other) == 0;

        /// <inheritdoc/>
        public IEnumerator<OpcName> GetEnumerator()
            => ((IEnumerable<OpcName>) this.pathElements).GetEnumerator();

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator()
            => this.pathElements.GetEnumerator();

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Empty paths all hash to zero, so distinct empty instances that Equals treats as
            // equal also hash alike.
            if (this.pathElements.Length == 0)
                return 0;

            // XOR of the element hashes ignores order; "a/b" and "b/a" get the same hash. A
            // repeated element cancels out, so "a/a" hashes to 0.
            var result = 0;

            for (int i = 0; i < this.pathElements.Length; i++)
                result ^= this.pathElements[i].GetHashCode();

            return result;
        }

        public OpcName[] ToArray()
        {
            var pathElements = new OpcName[this.pathElements.Length];
            
            Array.Copy(this.pathElements, pathElements, pathElements.Length);

            return pathElements;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Formatted with the stack's browse-path syntax. The leading '/' it writes is trimmed,
            // so this text and Parse input do not start with a separator.
            var qualifiedNames = this.pathElements.Select(pathElement => ContainerExtensions.GetContent<QualifiedName>(pathElement));
            var qualifiedNameList = qualifiedNames.ToList();

            var attributeOperand = SimpleAttributeOperand.Format(qualifiedNameList);

            return attributeOperand.TrimStart('/');
        }

        #endregion

        #region ▌Operators

        // ------------------------------------------------------------------
        //  Operators
        // ------------------------------------------------------------------

        public static bool operator <(OpcNamePath left, OpcNamePath right)
        {
            // A null left side throws instead of comparing. A null right side gives -1 from
            // CompareTo, so non-null < null is true.
            Guard.ThrowIfNullDeep(left, nameof(left), false);

            return left.CompareTo(right) < 0;
        }

        public static bool operator <=(OpcNamePath left, OpcNamePath right)
        {
            Guard.ThrowIfNullDeep(left, nameof(left), false);

            return left.CompareTo(right) <= 0;
        }

        /// <summary>
        /// Goes through ==, which handles null on either side before calling Equals.
        /// </summary>
        public static bool operator !=(OpcNamePath left, OpcNamePath right)
            => !(left == right);

        public static bool operator ==(OpcNamePath left, OpcNamePath right)
        {
            // The object cast avoids calling this operator again, which would recurse forever.
            if ((object) left == null)
                return (object) right == null;

            return left.Equals(right);
        }

        public static bool operator >(OpcNamePath left, OpcNamePath right)
            => right < left;

        public static bool operator >=(OpcNamePath left, OpcNamePath right)
            => right <= left;

        /// <summary>
        /// An implicit conversion from string can throw FormatException through Parse; null passes
        /// through as null.
        /// </summary>
        public static implicit operator OpcNamePath(string value)
            => value == null ? null : Parse(value);

        public static implicit operator OpcNamePath(OpcName value)
            => (object) value == null ? null : new OpcNamePath(value);

        #endregion
    }
}
