using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents a path of OPC UA node names as an immutable (read-only) object whose members cannot be modified.
    /// </summary>
    public class OpcNamePath : IEnumerable<OpcName>, IEquatable<OpcNamePath>, IComparable, IComparable<OpcNamePath>
    {
        #region Static Members

        /// <summary>
        /// Created lazily without locking; Equals compares by string, so duplicate empty instances
        /// still compare equal.
        /// </summary>
        private static OpcNamePath _empty;

        /// <summary>
        /// Never null; callers cannot reach the array directly because ToArray returns a copy.
        /// </summary>
        private readonly OpcName[] _pathArray;

        #endregion

        #region Constructors

        /// <summary>
        ///   Creates an empty <see cref="OpcNamePath" /> object initialized with the specified array
        ///   of path elements.
        /// </summary>
        /// <param name="pathElements">
        ///   An array of <see cref="String" />s specifying the path elements of the OPC UA node path.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="pathElements" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="FormatException">
        ///   Any path element of <paramref name="pathElements" /> is an invalid path element. See the
        ///   individual exception messages for the reason.
        /// </exception>
        public OpcNamePath(params String[] pathElements)
            : this(pathElements.AsEnumerable())
        {
            // 'IEnumerable<String>' handles all validation and initialization logic.
        }

        /// <summary>
        ///   Creates an empty <see cref="OpcNamePath" /> object initialized with the specified array
        ///   of path elements.
        /// </summary>
        /// <param name="pathElements">
        ///   An array of <see cref="OpcName" />s specifying the path elements of the OPC UA node path.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="pathElements" /> is <see langword="null" />.
        /// </exception>
        public OpcNamePath(params OpcName[] pathElements)
            : this(pathElements.AsEnumerable())
        {
            // 'IEnumerable<OpcName>' handles all validation and initialization logic.
        }

        /// <summary>
        ///   Creates an empty <see cref="OpcNamePath" /> object initialized with the specified enumerable
        ///   set of path elements.
        /// </summary>
        /// <param name="pathElements">
        ///   An <see cref="IEnumerable{String}" /> specifying the path elements of the OPC UA node path.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="pathElements" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="FormatException">
        ///   Any path element of <paramref name="pathElements" /> is an invalid path element. See the
        ///   individual exception messages for the reason.
        /// </exception>
        public OpcNamePath(IEnumerable<String> pathElements)
        {
            ArgumentGuard.a(pathElements, ResourceStringCache.Lookup(414781836), true);
            // Every element must parse; a malformed element throws FormatException and a null
            // element yields a null entry, through OpcName.Parse.
            _pathArray = pathElements.Select(OpcName.Parse).ToArray();
        }

        /// <summary>
        ///   Creates an empty <see cref="OpcNamePath" /> object initialized with the specified enumerable
        ///   set of path elements.
        /// </summary>
        /// <param name="pathElements">
        ///   An <see cref="IEnumerable{OpcName}" /> specifying the path elements of the OPC UA node path.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="pathElements" /> is <see langword="null" />.
        /// </exception>
        public OpcNamePath(IEnumerable<OpcName> pathElements)
        {
            ArgumentGuard.a(pathElements, ResourceStringCache.Lookup(414781836), true);
            // Copies the sequence, so later changes to the caller's collection do not affect the
            // path. Null elements are kept as they are.
            _pathArray = pathElements.ToArray();
        }

        private OpcNamePath()
        {
            _pathArray = new OpcName[0];
        }

        #endregion

        /// <summary>
        ///   Gets the empty <see cref="OpcNamePath" /> object.
        /// </summary>
        /// <value>
        ///   The empty <see cref="OpcNamePath" /> object.
        /// </value>
        public static OpcNamePath Empty
        {
            get
            {
                if (_empty is null)
                    _empty = new OpcNamePath();

                return _empty;
            }
        }

        /// <summary>
        ///   Gets a value that indicates whether the node path is an empty path.
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if node path is the empty path; otherwise, <see langword="false" />.
        /// </value>
        public Boolean IsEmpty
        {
            get { return _pathArray.Length == 0; }
        }

        /// <summary>
        ///   Gets the number of names that are part of the current <see cref="OpcNamePath" /> object.
        /// </summary>
        /// <value>
        ///   The number of path elements in the current node path.
        /// </value>
        public Int32 Length
        {
            get { return _pathArray.Length; }
        }

        /// <summary>
        ///   Gets the OPC UA node name at a specified zero-based position in the OPC UA node path.
        /// </summary>
        /// <param name="index">
        ///   The zero-based position in the OPC UA node path.
        /// </param>
        /// <returns>
        ///   An <see cref="OpcName" /> at the specified zero-based position in the OPC UA node path.
        /// </returns>
        public OpcName this[Int32 index]
        {
            get { return _pathArray[index]; }
        }

        #region Comparable Members

        /// <summary>
        ///   Determines whether the first <see cref="OpcNamePath" /> object is less-than
        ///   the second <see cref="OpcNamePath" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the value of <paramref name="left" />
        ///   is less than the value of <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="left" /> is <see langword="null" />.
        /// </exception>
        public static Boolean operator <(OpcNamePath left, OpcNamePath right)
        {
            ArgumentGuard.a(left, ResourceStringCache.Lookup(414777758), false);
            return left.CompareTo(right) < 0;
        }

        /// <summary>
        ///   Determines whether the first <see cref="OpcNamePath" /> object is less-than
        ///   or equal-to the second <see cref="OpcNamePath" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the value of <paramref name="left" /> is less than
        ///   or equal to the value of <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="left" /> is <see langword="null" />.
        /// </exception>
        public static Boolean operator <=(OpcNamePath left, OpcNamePath right)
        {
            ArgumentGuard.a(left, ResourceStringCache.Lookup(414777758), false);
            return left.CompareTo(right) <= 0;
        }

        /// <summary>
        ///   Determines whether the first <see cref="OpcNamePath" /> object is not equal to
        ///   the second <see cref="OpcNamePath" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the <paramref name="left" /> is not equal to
        ///   <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        public static Boolean operator !=(OpcNamePath left, OpcNamePath right)
        {
            return !(left == right);
        }

        /// <summary>
        ///   Determines whether the first <see cref="OpcNamePath" /> object is equal to
        ///   the second <see cref="OpcNamePath" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the <paramref name="left" /> is equal to
        ///   <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        public static Boolean operator ==(OpcNamePath left, OpcNamePath right)
        {
            if (left is null)
                return right is null;

            return left.Equals(right);
        }

        /// <summary>
        ///   Determines whether the first <see cref="OpcNamePath" /> object is greater-than
        ///   the second <see cref="OpcNamePath" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the value of <paramref name="left" /> is greater than the
        ///   value of <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        public static Boolean operator >(OpcNamePath left, OpcNamePath right)
        {
            return right < left;
        }

        /// <summary>
        ///   Determines whether the first <see cref="OpcNamePath" /> object is greater-than or
        ///   equal-to the second <see cref="OpcNamePath" /> object.
        /// </summary>
        /// <param name="left">
        ///   The first object to compare.
        /// </param>
        /// <param name="right">
        ///   The second object to compare.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the value of <paramref name="left" /> is greater than
        ///   or equal to the value of <paramref name="right" />; otherwise, <see langword="false" />.
        /// </returns>
        public static Boolean operator >=(OpcNamePath left, OpcNamePath right)
        {
            return right <= left;
        }

        /// <summary>
        ///   Implicit conversion operator that converts a <see cref="String" /> object
        ///   to an <see cref="OpcNamePath" /> object.
        /// </summary>
        /// <param name="value">
        ///   The <see cref="String" /> value to convert.
        /// </param>
        /// <returns>
        ///   An instance of an <see cref="OpcNamePath" /> class whose value has been
        ///   converted from a <see cref="String" /> value; or <see langword="null" />,
        ///   if <paramref name="value" /> is <see langword="null" />.
        /// </returns>
        public static implicit operator OpcNamePath(String value)
        {
            if (value == null)
                return null;

            return OpcNamePath.Parse(value);
        }

        /// <summary>
        ///   Implicit conversion operator that converts an <see cref="OpcName" /> object
        ///   to an <see cref="OpcNamePath" /> object.
        /// </summary>
        /// <param name="value">
        ///   The <see cref="OpcName" /> value to convert.
        /// </param>
        /// <returns>
        ///   An instance of an <see cref="OpcNamePath" /> class whose value has been
        ///   converted from a <see cref="OpcName" /> value; or <see langword="null" />,
        ///   if <paramref name="value" /> is <see langword="null" />.
        /// </returns>
        public static implicit operator OpcNamePath(OpcName value)
        {
            if (value is null)
                return null;

            return new OpcNamePath(value);
        }

        /// <summary>
        ///   Combines the specified array of node paths into a single path.
        /// </summary>
        /// <param name="paths">
        ///   An array of <see cref="OpcNamePath" /> objects.
        /// </param>
        /// <returns>
        ///   An instance of an <see cref="OpcNamePath" /> class whose value has been combined
        ///   from the specified array of paths.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="paths" /> is <see langword="null" />.
        /// </exception>
        public static OpcNamePath Combine(params OpcNamePath[] paths)
        {
            ArgumentGuard.a(paths, ResourceStringCache.Lookup(414794495), false);

            var nodePath = new List<OpcName>();
            for (Int32 i = 0; i < paths.Length; i++)
            {
                OpcNamePath path = paths[i];
                // Null and empty paths are skipped. Combining nothing returns a new empty path,
                // not the shared Empty instance.
                if (!(path is null) && !path.IsEmpty)
                    nodePath.AddRange(path._pathArray);
            }

            return new OpcNamePath(nodePath);
        }

        /// <summary>
        ///   Parses the specified string and returns the node path object.
        /// </summary>
        /// <param name="value">
        ///   The string representation of a node path.
        /// </param>
        /// <returns>
        ///   An instance of an <see cref="OpcNamePath" /> class whose value has been parsed
        ///   from a <see cref="String" />; <see langword="null" />, if <paramref name="value" /> is
        ///   <see langword="null" />.
        /// </returns>
        /// <exception cref="FormatException">
        ///   <paramref name="value" /> is not correctly formatted as an <see cref="OpcNamePath" />.
        /// </exception>
        public static OpcNamePath Parse(String value)
        {
            if (!TryParse(value, out var path))
                throw new FormatException(ResourceStringCache.Lookup(414781875));

            return path;
        }

        /// <summary>
        ///   Tries to convert the specified string representation to its <see cref="OpcNamePath" />
        ///   equivalent and returns a value that indicates whether the conversion succeeded or failed.
        /// </summary>
        /// <param name="value">
        ///   A string that contains a node path to convert.
        /// </param>
        /// <param name="path">
        ///   When this method returns, contains the <see cref="OpcNamePath" /> equivalent to the
        ///   node path contained in <paramref name="value" />, if the conversion succeeded, or
        ///   <see langword="null" /> if the conversion failed.
        ///   The conversion fails if the <paramref name="value" /> is <see langword="null" /> or is not
        ///   a valid node path. This parameter is passed uninitialized.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if <paramref name="value" /> was converted successfully;
        ///   otherwise, <see langword="false" />.
        /// </returns>
        public static Boolean TryParse(String value, out OpcNamePath path)
        {
            QualifiedNameCollection names = SimpleAttributeOperand.Parse(value);
            if (names.Count == 0)
            {
                // An input that yields no names maps to the shared Empty instance.
                path = Empty;
            }
            else
            {
                // Elements are wrapped as new OpcName objects, so wrappers already attached as
                // Handle are not reused here.
                path = new OpcNamePath(names.Select(q => new OpcName(q)));
            }

            // Both branches assign a path, so the result is true whenever
            // SimpleAttributeOperand.Parse returns without throwing.
            return !(path is null);
        }

        /// <summary>
        ///   Compares the current <see cref="OpcNamePath" /> object to the specified object.
        /// </summary>
        /// <param name="other">
        ///   The object to compare with the current <see cref="OpcNamePath" />.
        /// </param>
        /// <returns>
        ///   A signed number indicating the relative values of the current
        ///   <see cref="OpcNamePath" /> and the specified object.
        /// </returns>
        public Int32 CompareTo(Object other)
        {
            return CompareTo(other as OpcNamePath);
        }

        /// <summary>
        ///   Compares the current <see cref="OpcNamePath" /> object to the specified object.
        /// </summary>
        /// <param name="other">
        ///   The object to compare with the current <see cref="OpcNamePath" />.
        /// </param>
        /// <returns>
        ///   A signed number indicating the relative values of the current
        ///   <see cref="OpcNamePath" /> and the specified object.
        /// </returns>
        /// <remarks>
        ///   This method determines whether the specified node path has a value that
        ///   is less-than, equal-to, or greater-than the value of the current <see cref="OpcNamePath" />.
        /// </remarks>
        public Int32 CompareTo(OpcNamePath other)
        {
            // A non-null path sorts before null. Because == handles nulls first, this branch is
            // reached only through CompareTo and Equals.
            if (other is null)
                return -1;

            // Ordering and equality are based on the formatted strings, so two paths are equal
            // exactly when their formatted text matches.
            return this.ToString().CompareTo(other.ToString());
        }

        /// <summary>
        ///   Determines whether the specified <see cref="OpcNamePath" /> appears within
        ///   the current <see cref="OpcNamePath" />.
        /// </summary>
        /// <param name="path">
        ///   The node path to search for within the current <see cref="OpcNamePath" />.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the specified node path appears within the current
        ///   node path; otherwise, <see langword="false" />.
        /// </returns>
        public Boolean Contains(OpcNamePath path)
        {
            ArgumentGuard.a(path, ResourceStringCache.Lookup(414793170), false);

            // Equal paths contain each other; this also covers paths whose formatted text would
            // otherwise not match as a substring.
            if (this == path)
                return true;

            // This is a plain substring test on the formatted text, not a segment match. For
            // example a path "Ab/Cd" reports containing "b/C".
            return this.ToString().Contains(path.ToString());
        }

        /// <summary>
        ///   Determines whether the current <see cref="OpcNamePath" /> is the equal to the
        ///   specified <see cref="Object" />.
        /// </summary>
        /// <param name="other">
        ///   The object to compare with the current <see cref="OpcNamePath" />.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the current <see cref="OpcNamePath" /> is equal to
        ///   the specified <see cref="Object" />; otherwise, <see langword="false" />.
        /// </returns>
        public override Boolean Equals(Object other)
        {
            return Equals(other as OpcNamePath);
        }

        /// <summary>
        ///   Determines whether the current <see cref="OpcNamePath" /> is the equal to the
        ///   specified <see cref="OpcNamePath" />.
        /// </summary>
        /// <param name="other">
        ///   The object to compare with the current <see cref="OpcNamePath" />.
        /// </param>
        /// <returns>
        ///   <see langword="true" /> if the current <see cref="OpcNamePath" /> is equal to
        ///   the specified <see cref="OpcNamePath" />; otherwise, <see langword="false" />.
        /// </returns>
        public Boolean Equals(OpcNamePath other)
        {
            return CompareTo(other) == 0;
        }

        /// <summary>
        ///   Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        ///   A <see cref="IEnumerator{OpcName}" /> that can be used to
        ///   iterate through the collection.
        /// </returns>
        public IEnumerator<OpcName> GetEnumerator()
        {
            return global::ContainerUnwrapper.a<IEnumerable<OpcName>>(_pathArray).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _pathArray.GetEnumerator();
        }

        /// <summary>
        ///   Returns the hash code for the current <see cref="OpcNamePath" />.
        /// </summary>
        /// <returns>
        ///   A hash code for the current <see cref="OpcNamePath" />.
        /// </returns>
        public override Int32 GetHashCode()
        {
            // Empty paths all hash to zero, so separate empty instances that compare equal by
            // string also hash alike.
            if (_pathArray.Length == 0)
                return 0;

            Int32 hash = 0;
            // XOR of the element hashes ignores order, so "A/B" and "B/A" hash alike, and a name
            // appearing twice cancels out.
            for (Int32 i = 0; i < _pathArray.Length; i++)
                hash ^= _pathArray[i]?.GetHashCode() ?? 0;

            return hash;
        }

        /// <summary>
        ///   Copies the elements of the <see cref="OpcNamePath" /> to a new
        ///   <see cref="OpcName" /> array.
        /// </summary>
        /// <returns>
        ///   An array of <see cref="OpcName" /> objects containing copies of the properties in the
        ///   current node path.
        /// </returns>
        public OpcName[] ToArray()
        {
            var clonedPathArray = new OpcName[_pathArray.Length];
            // Shallow copy: the array is new, but the OpcName elements are shared with this path.
            Array.Copy(_pathArray, clonedPathArray, clonedPathArray.Length);
            return clonedPathArray;
        }

        /// <summary>
        ///   Returns the string representation of the current <see cref="OpcNamePath" />.
        /// </summary>
        /// <returns>
        ///   A <see cref="String" /> object that presents the current <see cref="OpcNamePath" />.
        /// </returns>
        public override String ToString()
        {
            // The leading '/' from formatting is stripped so that ToString and Parse round-trip
            // the same text and CompareTo sees no prefix.
            return SimpleAttributeOperand.Format(_pathArray.Select(p => OpcContainerExtensions.ContentOrDefault<QualifiedName>(p)).ToList()).TrimStart('/');
        }

        #endregion

        internal QualifiedNameCollection ToQualifiedNameCollection()
        {
            // Null elements become the default QualifiedName through ContentOrDefault rather than
            // causing an exception.
            return new QualifiedNameCollection(_pathArray.Select(p => OpcContainerExtensions.ContentOrDefault<QualifiedName>(p)));
        }
    }
}
