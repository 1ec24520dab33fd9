using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;
namespace Opc.DaldaNix
{
    /// <summary>Represents a relative path.</summary>
    /// <remarks>Defines a relative path that can be used to navigate between nodes in an address space.</remarks>
    public class OpcRelativePath : IOpcContainer<RelativePath>, IOpcContainer, IEnumerable<OpcRelativePathElement>, System.Collections.IEnumerable
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly RelativePath content;

        /// <summary>Initializes a new instance of the <see cref="Opc.DaldaNix.OpcRelativePath" /> class for the given <paramref name="pathElements" />.</summary>
        /// <param name="pathElements">The relative path as a collection of a path elements.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para>The value of <paramref name="pathElements" /> is null.</para>
        /// </exception>
        public OpcRelativePath(IEnumerable<string> pathElements)
        : this()
        {
            // The deep null check runs before any element is added, so a null argument leaves no
            // half-filled path behind.
            Guard.ThrowIfNullDeep(pathElements, "pathElements", true);
            // Each name is converted to an OpcName and wrapped in an element that follows
            // hierarchical references, forward, including subtypes. Only the wrapped stack element
            // is kept; the pair with the original string is dropped straight after it is built.
            this.content.Elements.AddRange(Enumerable.Select(Enumerable.Select(pathElements, (string name) => new Pair4<string, OpcRelativePathElement>(name, new OpcRelativePathElement((OpcName)name))), (Pair4<string, OpcRelativePathElement> pair) => ContainerExtensions.GetContent<RelativePathElement>(pair.Second())));
        }

        /// <summary>Initializes a new instance of the <see cref="Opc.DaldaNix.OpcRelativePath" /> class for the given <paramref name="pathElements" />.</summary>
        /// <param name="pathElements">The relative path as an object array of a path elements.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para>The value of <paramref name="pathElements" /> is null.</para>
        /// </exception>
        public OpcRelativePath(params string[] pathElements)
        : this(pathElements.AsEnumerable<string>())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="Opc.DaldaNix.OpcRelativePath" /> class for the given <paramref name="pathElements" />.</summary>
        /// <param name="pathElements">The relative path as a collection of a path elements.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para>The value of <paramref name="pathElements" /> is null.</para>
        /// </exception>
        public OpcRelativePath(IEnumerable<OpcName> pathElements)
        : this()
        {
            Guard.ThrowIfNullDeep(pathElements, "pathElements", true);
            // Same conversion as the string overload without the string cast: every name becomes a
            // forward, hierarchical element that includes subtypes.
            this.content.Elements.AddRange(Enumerable.Select(Enumerable.Select(pathElements, (OpcName name) => new Pair4<OpcName, OpcRelativePathElement>(name, new OpcRelativePathElement(name))), (Pair4<OpcName, OpcRelativePathElement> pair) => ContainerExtensions.GetContent<RelativePathElement>(pair.Second())));
        }

        /// <summary>Initializes a new instance of the <see cref="Opc.DaldaNix.OpcRelativePath" /> class for the given <paramref name="pathElements" />.</summary>
        /// <param name="pathElements">The relative path as an object array of a path elements.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para>The value of <paramref name="pathElements" /> is null.</para>
        /// </exception>
        public OpcRelativePath(params OpcName[] pathElements)
        : this(pathElements.AsEnumerable<OpcName>())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="Opc.DaldaNix.OpcRelativePath" /> class for the given <paramref name="pathElements" />.</summary>
        /// <param name="pathElements">The relative path as a collection of a path elements.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para>The value of <paramref name="pathElements" /> is null.</para>
        /// </exception>
        public OpcRelativePath(IEnumerable<OpcRelativePathElement> pathElements)
        : this()
        {
            Guard.ThrowIfNullDeep(pathElements, "pathElements", true);
            // The stack elements inside the given wrappers are added by reference, not copied, so
            // this path shares them with those wrappers.
            this.content.Elements.AddRange(Enumerable.Select(pathElements, (OpcRelativePathElement element) => ContainerExtensions.GetContent<RelativePathElement>(element)));
        }

        /// <summary>Initializes a new instance of the <see cref="Opc.DaldaNix.OpcRelativePath" /> class for the given <paramref name="pathElements" />.</summary>
        /// <param name="pathElements">The relative path as an object array of a path elements.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para>The value of <paramref name="pathElements" /> is null.</para>
        /// </exception>
        public OpcRelativePath(params OpcRelativePathElement[] pathElements)
        : this(pathElements.AsEnumerable<OpcRelativePathElement>())
        {
        }

        /// <summary>
        /// Starts with an empty stack path, so Length is zero until elements are added.
        /// </summary>
        internal OpcRelativePath() : this(new RelativePath())
        {
        }

        /// <summary>
        /// Wraps the given stack path without copying it. Changes made through the stack object
        /// show up in this instance, and the other way round.
        /// </summary>
        internal OpcRelativePath(RelativePath content)
        {
            Guard.ThrowIfNullDeep(content, "content", false);
            this.content = content;
        }

        /// <summary>Gets the path element at the specified index.</summary>
        /// <param name="index">The index of the path element to retrieve.</param>
        /// <returns>The path element at the specified <paramref name="index" />.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <para>The value of <paramref name="index" /> is out of range.</para>
        /// </exception>
        public OpcRelativePathElement this[int index]
        {
            get
            {
                // A new wrapper is made on every access, so two reads of the same index give
                // different objects over one shared stack element. An index outside 0 to Length -
                // 1 throws from the underlying element list.
                return (OpcRelativePathElement)new OpcRelativePathElement(this.content.Elements[index]);
            }
        }

        RelativePath IOpcContainer<RelativePath>.Content
        {
            get
            {
                return this.content;
            }
        }

        object IOpcContainer.Content
        {
            get
            {
                return this.content;
            }
        }

        /// <summary>Gets the length of the relative path.</summary>
        /// <value>The length of the relative path.</value>
        public int Length
        {
            get
            {
                return this.content.Elements.Count;
            }
        }

        /// <summary>Concatenates the specified relative paths into a new instance of the <see cref="Opc.DaldaNix.OpcRelativePath" /> class.</summary>
        /// <param name="paths">A collection of relative paths to concatenate.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcRelativePath" /> value representing a concatenation of the specified <paramref name="paths" />.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <para>The value of <paramref name="paths" /> is null.</para>
        /// </exception>
        public static OpcRelativePath Combine(params OpcRelativePath[] paths)
        {
            // The outer array must not be null, but null entries inside it are tolerated and
            // skipped by the loop below.
            Guard.ThrowIfNullDeep(paths, "paths", true);
            RelativePath relativePath = new RelativePath();
            RelativePathElementCollection elements = relativePath.Elements;
            for (int i = 0; i < paths.Length; i++)
            {
                OpcRelativePath opcRelativePath = paths[i];
                if (opcRelativePath != null)
                {
                    // Elements are added by reference, so the combined path shares its element
                    // objects with the source paths. For example, combining paths of length 2,
                    // null and 3 gives a path of length 5.
                    elements.AddRange(opcRelativePath.content.Elements);
                }
            }
            return new OpcRelativePath(relativePath);
        }

        /// <summary>Converts the string representation of a relative path to its <see cref="Opc.DaldaNix.OpcRelativePath" /> equivalent.</summary>
        /// <param name="value">A string containing a relative path to convert.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcRelativePath" /> value equivalent to the relative path contained in <paramref name="value" />.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <para>The value of <paramref name="value" /> is null.</para>
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <para>The value of <paramref name="value" /> is empty (<see cref="F:System.String.Empty" />).</para>
        /// </exception>
        /// <exception cref="System.FormatException">
        /// <para>The value of <paramref name="value" /> does not represent a valid relative path format.</para>
        /// </exception>
        public static OpcRelativePath Parse(string value)
        {
            // Null and empty input are rejected here as argument errors. Only text that is not
            // empty but malformed turns into a FormatException.
            Guard.ThrowIfNullOrEmpty(value, "value");
            List<OpcRelativePathElement> list = new List<OpcRelativePathElement>();
            RelativePathFormatter relativePathFormatter = null;
            try
            {
                relativePathFormatter = RelativePathFormatter.Parse(value);
            }
            catch (Exception innerException)
            {
                // Any failure inside the stack parser, whatever its type, is reported as one
                // FormatException, with the parser error kept as the inner exception.
                throw new FormatException("Invalid relative path format.", innerException);
            }
            foreach (RelativePathFormatter.Element element in relativePathFormatter.Elements)
            {
                // Each parsed element is mapped through the formatter-element constructor, which
                // sets the reference type from the element kind or from its reference type name.
                list.Add(new OpcRelativePathElement(element));
            }
            return new OpcRelativePath(list);
        }

        /// <summary>Converts the string representation of a relative path to its <see cref="Opc.DaldaNix.OpcRelativePath" /> equivalent, using the specified <paramref name="context" />.</summary>
        /// <param name="context">The OPC UA context to use for resolving node or referencing type names and converting names to string representation and vice versa.</param>
        /// <param name="value">A string containing a relative path to convert, using a string representation of qualified names.</param>
        /// <returns>An <see cref="Opc.DaldaNix.OpcRelativePath" /> value equivalent to the relative path contained in <paramref name="value" />, using qualified names instead string representation.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <para>The value of <paramref name="context" /> is null.</para>
        /// <para>-or-</para>
        /// <para>The value of <paramref name="value" /> is null.</para>
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// <para>The value of <paramref name="value" /> is empty (<see cref="F:System.String.Empty" />).</para>
        /// </exception>
        /// <exception cref="System.FormatException">
        /// <para>The value of <paramref name="value" /> does not represent a valid relative path format.</para>
        /// </exception>
        public static OpcRelativePath Parse(OpcContext context, string value)
        {
            Guard.ThrowIfNullDeep(context, "context", false);
            Guard.ThrowIfNullOrEmpty(value, "value");
            RelativePath relativePath = null;
            try
            {
                // The context's type table is used to look up reference type names in the text, so
                // names that the type table does not know make parsing fail.
                relativePath = RelativePath.Parse(value, ContainerExtensions.GetContent<ISystemContext>(context).TypeTable);
            }
            catch (Exception innerException)
            {
                throw new FormatException("Invalid relative path format.", innerException);
            }
            return new OpcRelativePath(relativePath);
        }

        /// <summary>Try to convert the string representation of a relative path to its <see cref="Opc.DaldaNix.OpcRelativePath" /> equivalent.</summary>
        /// <param name="value">A string containing a relative path to convert.</param>
        /// <param name="path">When this method returns, contains the <see cref="Opc.DaldaNix.OpcRelativePath" /> equivalent to the relative path contained in <paramref name="value" />, if the conversion succeeded, or null if the conversion failed.</param>
        /// <returns>true if <paramref name="value" /> was successfully parsed; otherwise, false.</returns>
        public static bool TryParse(string value, out OpcRelativePath path)
        {
            // Setting path to null first makes the return value depend only on whether Parse
            // produced a result.
            path = null;
            try
            {
                path = OpcRelativePath.Parse(value);
            }
            catch
            {
            }
            return path != null;
        }

        /// <summary>Try to convert the string representation of a relative path to its <see cref="Opc.DaldaNix.OpcRelativePath" /> equivalent.</summary>
        /// <param name="context">The OPC UA context to use for resolving node or referencing type names and converting names to string representation and vice versa.</param>
        /// <param name="value">A string containing a relative path to convert, using a string representation of qualified names.</param>
        /// <param name="path">When this method returns, contains the <see cref="Opc.DaldaNix.OpcRelativePath" /> equivalent to the relative path contained in <paramref name="value" />, using qualified names instead string representation, if the conversion succeeded, or null if the conversion failed.</param>
        /// <returns>true if <paramref name="value" /> was successfully parsed; otherwise, false.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// <para>The value of <paramref name="context" /> is null.</para>
        /// </exception>
        public static bool TryParse(OpcContext context, string value, out OpcRelativePath path)
        {
            path = null;
            try
            {
                path = OpcRelativePath.Parse(context, value);
            }
            catch
            {
            }
            return path != null;
        }

        /// <summary>Returns an enumerator that iterates through a collection of path elements.</summary>
        /// <returns>An enumerator that can be used to iterate through a collection of path elements.</returns>
        public IEnumerator<OpcRelativePathElement> GetEnumerator()
        {
            // The select is lazy: each element is wrapped only when the enumerator reaches it.
            // Changing the underlying element list while enumerating fails the way List
            // enumeration does.
            return this.content.Elements.Select((RelativePathElement element) => new OpcRelativePathElement(element)).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>Converts the value of this path to its equivalent string representation.</summary>
        /// <returns>The string representation of the value of this relative path.</returns>
        public override string ToString()
        {
            RelativePathFormatter relativePathFormatter = new RelativePathFormatter();
            List<RelativePathFormatter.Element> elements = relativePathFormatter.Elements;
            // Goes through this object's own enumerator, so every element is wrapped and then
            // turned back into a formatter element.
            foreach (OpcRelativePathElement opcRelativePathElement in (IEnumerable<OpcRelativePathElement>)this)
            {
                elements.Add(opcRelativePathElement.ToFormatterElement());
            }
            return relativePathFormatter.ToString();
        }

        /// <summary>Converts the value of this path to its equivalent string representation, using qualified names as representation and the given <paramref name="context" />.</summary>
        /// <param name="context">The context to use when converting.</param>
        /// <returns>The string representation of the value of this object, using qualified names instead string representation.</returns>
        /// <exception cref="System.ArgumentNullException">The value of <paramref name="context" /> is null.</exception>
        public string ToString(OpcContext context)
        {
            Guard.ThrowIfNullDeep(context, "context", false);
            // The empty context has no type table to offer, so output falls back to the plain
            // formatter with no context.
            if (context == OpcContext.Empty)
            {
                return this.ToString();
            }
            // Reference type names are looked up in the context's type table, so the text can
            // differ from the output of the overload without a context.
            return this.content.Format(ContainerExtensions.GetContent<ISystemContext>(context).TypeTable);
        }

        /// <summary>
        /// Makes a new stack path with its own element list. The element objects inside are still
        /// shared with this path.
        /// </summary>
        internal RelativePath CopyContent()
        {
            RelativePath relativePath = new RelativePath();
            // Only the list is new; the same element instances are added to it.
            relativePath.Elements.AddRange(this.content.Elements);
            return relativePath;
        }
    }
}
