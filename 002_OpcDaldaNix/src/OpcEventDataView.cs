using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a view on event field data as specified by <see cref="OpcEventFilter.SelectClause"/>
    /// in a <see cref="OpcEventFilter"/>.
    /// </summary>
    public class OpcEventDataView : IOpcReadOnlyNodeDataStore, IOpcNamespaceResolver
    {
        #region Private Fields

        private readonly OpcContext context;
        /// <summary>
        /// Field i belongs to entry i of Filter.SelectClause. This is null when the two-argument
        /// constructor is used, and GetData then yields no fields.
        /// </summary>
        private readonly IEnumerable<Ua.Variant> data;

        #endregion
        #region Internal Constructors

        internal OpcEventDataView(OpcContext context, OpcEventFilter filter)
        {
            Guard.Validate(context, nameof(context), false);
            Guard.Validate(filter, nameof(filter), false);

            this.context = context;

            Filter = filter;
        }

        /// <summary>
        /// Chains so that context and filter are checked before data.
        /// </summary>
        internal OpcEventDataView(OpcContext context, OpcEventFilter filter, IEnumerable<Ua.Variant> data)
            : this(context, filter)
        {
            Guard.Validate(data, nameof(data), false);

            this.data = data;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the <see cref="OpcNodeId"/> identifying the event type of this event. Guaranteed to
        /// be available if the <see cref="OpcEventFilter.SelectClause"/> contains a field named
        /// <see cref="OpcEventFilterExtensions.EventTypeName"/> and
        /// is part of the <see cref="OpcEventFilter"/> attached to this instance.
        /// May be available if the <see cref="OpcEventFilter.SelectClause"/> does not exactly specify
        /// what the event type ID is.
        /// </summary>
        public OpcNodeId EventTypeId => Filter
            .ExtractEventTypeId(GetData().ToArray());

        /// <summary>
        /// Gets the <see cref="OpcEventFilter"/> that defines the data of this instance.
        /// </summary>
        public OpcEventFilter Filter { get; }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Creates a new instance of the <see cref="OpcEventDataView"/> class based on the
        /// provided <see cref="OpcEventFilter"/> for incoming event data.
        /// </summary>
        /// <param name="context">
        /// Describes the underlying <see cref="OpcContext"/> of this instance.
        /// </param>
        /// <param name="filter">
        /// Describes the underlying <see cref="OpcEventFilter"/> used to format incoming
        /// event data according to its <see cref="OpcEventFilter.SelectClause"/>.
        /// </param>
        /// <param name="data">
        /// Contains the actual data of the event that was sent by an <see cref="OpcNode"/>
        /// to describe the occurrence of an event.
        /// </param>
        /// <returns>
        /// The created instance of the <see cref="OpcEventDataView"/> class.
        /// </returns>
        public static OpcEventDataView Create(
            OpcContext context,
            OpcEventFilter filter,
            IEnumerable<object> data)
        {
            Guard.Validate(context, nameof(context), false);
            Guard.Validate(filter, nameof(filter), false);
            Guard.Validate(data, nameof(data), false);

            // The input is enumerated only once and then indexed by position.
            var controlData = data.ToArray();
            var selects = filter.SelectClause;

            var result = new Ua.VariantCollection(controlData.Length);

            for (int index = 0; index < controlData.Length; index++)
            {
                var valueObj = controlData[index];
                var value = Ua.Variant.Null;

                // Values beyond the select clause and null values become Variant.Null but are
                // still added, so the result keeps the input length. For example, 5 values for 3
                // selects give 3 converted fields and 2 Null.
                if (index < selects.Count && valueObj != null)
                {
                    // An existing Variant is taken as is, not wrapped again.
                    if (valueObj is Ua.Variant previousVariant)
                    {
                        value = previousVariant;
                    }
                    else if (valueObj is OpcEventSeverity eventSeverity)
                    {
                        // Severity is stored as a UInt16, the type of the Severity field in OPC UA
                        // events.
                        value = new Ua.Variant((ushort)eventSeverity);
                    }
                    else
                    {
                        // Other values are first turned into their stack form, which may already
                        // be a Variant.
                        valueObj = valueObj.AsUaObject();

                        if (valueObj is Ua.Variant nextVariant)
                        {
                            value = nextVariant;
                        }
                        else
                        {
                            value = new Ua.Variant(valueObj);
                        }
                    }
                }

                result.Add(value);
            }

            return new OpcEventDataView(context, filter, result);
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Gets the value of the attribute <see cref="OpcAttribute.Value"/> with the specified name in this
        /// <see cref="OpcEventDataView"/>.
        /// </summary>
        /// <typeparam name="T">
        /// The type to use for the closed-generic method.
        /// </typeparam>
        /// <param name="name">
        /// The <see cref="OpcName"/> of the attribute with the specified name.
        /// </param>
        /// <returns>
        /// The value of the attribute with the specified name in this <see cref="OpcNode"/>.
        /// </returns>
        public T Get<T>([CallerMemberName] string name = "")
        {
            // With no argument the name is the calling member, so a property named Message that
            // calls Get<T>() looks up the field "Message".
            return Get<T>(OpcAttribute.Value, name);
        }

        /// <summary>
        /// Gets the value of the attribute <see cref="OpcAttribute.Value"/> with the specified name in this
        /// <see cref="OpcEventDataView"/>.
        /// </summary>
        /// <typeparam name="T">
        /// The type to use for the closed-generic method.
        /// </typeparam>
        /// <param name="name">
        /// The <see cref="OpcName"/> of the attribute with the specified name.
        /// </param>
        /// <returns>
        /// The value of the attribute with the specified name in this <see cref="OpcNode"/>.
        /// </returns>
        public T Get<T>(OpcName name)
        {
            return Get<T>(OpcAttribute.Value, name);
        }

        /// <summary>
        /// Gets the value of the specified attribute with the specified name in this
        /// <see cref="OpcEventDataView"/>.
        /// </summary>
        /// <typeparam name="T">
        /// The type to use for the closed-generic method.
        /// </typeparam>
        /// <param name="attribute">
        /// The <see cref="OpcAttribute"/> referring to a specified attribute of this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName"/> of the attribute with the specified name.
        /// </param>
        /// <returns>
        /// The value of the attribute with the specified name in this <see cref="OpcNode"/>.
        /// </returns>
        public T Get<T>(OpcAttribute attribute, [CallerMemberName] string name = "")
        {
            return Get<T>(attribute, OpcName.Parse(name));
        }

        /// <summary>
        /// Gets the value of the specified attribute with the specified name in this
        /// <see cref="OpcEventDataView"/>.
        /// </summary>
        /// <typeparam name="T">
        /// The type to use for the closed-generic method.
        /// </typeparam>
        /// <param name="attribute">
        /// The <see cref="OpcAttribute"/> referring to a specified attribute of this node.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName"/> of the attribute with the specified name.
        /// </param>
        /// <returns>
        /// The value of the attribute with the specified name in this <see cref="OpcNode"/>.
        /// </returns>
        public T Get<T>(OpcAttribute attribute, OpcName name)
        {
            // A single name is a path of one element.
            return Get<T>(attribute, new OpcName[] { name });
        }

        /// <summary>
        /// Gets the value of the specified attribute with the specified name in this
        /// <see cref="OpcEventDataView"/>.
        /// </summary>
        /// <typeparam name="T">
        /// The type to use for the closed-generic method.
        /// </typeparam>
        /// <param name="attribute">
        /// The <see cref="OpcAttribute"/> referring to a specified attribute of this node.
        /// </param>
        /// <param name="pathElements">
        /// The <see cref="OpcName"/> of the attribute with the specified name.
        /// </param>
        /// <returns>
        /// The value of the attribute with the specified name in this <see cref="OpcNode"/>.
        /// </returns>
        public T Get<T>(OpcAttribute attribute, params OpcName[] pathElements)
        {
            return Get<T>(attribute, new OpcNamePath(pathElements));
        }

        /// <summary>
        /// Gets the value of the specified attribute with the specified name in this
        /// <see cref="OpcEventDataView"/>.
        /// </summary>
        /// <typeparam name="T">
        /// The type to use for the closed-generic method.
        /// </typeparam>
        public T Get<T>(OpcAttribute attribute, OpcNamePath path)
        {
            Guard.Validate(path, nameof(path), false);

            // GetData may return null in a derived view; that counts as no fields.
            var data = GetData()?.ToArray() ?? Array.Empty<Ua.Variant>();
            var variant = GetValue(data, attribute, path);

            // A missing field and a field holding Null both return default(T), so the caller
            // cannot tell them apart.
            if (variant == Ua.Variant.Null)
            {
                return default;
            }

            var typeInfo = variant.TypeInfo;
            var variantObj = variant.AsDaldaNixObject(typeInfo);

            // No conversion is tried. If the converted object is not a T, e.g. a boxed short
            // requested as int, default(T) is returned.
            if (variantObj is T variantValue)
            {
                return variantValue;
            }

            return default;
        }

        #endregion

        #region IOpcNamespaceResolver Members

        /// <summary>
        /// Resolves the specified <see cref="OpcNamespace"/> to an equivalent <see cref="OpcNamespace"/>.
        /// </summary>
        /// <param name="source">
        /// The <see cref="OpcNamespace"/> to resolve.
        /// </param>
        /// <returns>
        /// The resolved <see cref="OpcNamespace"/> for the specified <paramref name="source"/>.
        /// </returns>
        OpcNamespace IOpcNamespaceResolver.Resolve(OpcNamespace source)
        {
            return context.AsNotNull<IOpcNamespaceResolver>().Resolve(source);
        }

        /// <summary>
        /// Resolves the specified <see cref="OpcNamespace.Index"/> to an equivalent
        /// <see cref="OpcNamespace.Value"/>.
        /// </summary>
        /// <param name="namespaceIndex">
        /// The namespace index of the <see cref="OpcNamespace"/> to resolve.
        /// </param>
        /// <returns>
        /// The resolved <see cref="OpcNamespace.Value"/> for the specified <paramref name="namespaceIndex"/>
        /// of an <see cref="OpcNamespace"/>.
        /// </returns>
        string IOpcNamespaceResolver.ResolveValue(int namespaceIndex)
        {
            return context
                .AsNotNull<IOpcNamespaceResolver>().ResolveValue(namespaceIndex);
        }

        /// <summary>
        /// Resolves the specified <see cref="OpcNamespace.Value"/> to an equivalent
        /// <see cref="OpcNamespace.Index"/>.
        /// </summary>
        /// <param name="namespaceValue">
        /// The namespace value of the <see cref="OpcNamespace"/> to resolve.
        /// </param>
        /// <returns>
        /// The resolved <see cref="OpcNamespace.Index"/> for the specified <paramref name="namespaceValue"/>
        /// of an <see cref="OpcNamespace"/>.
        /// </returns>
        int IOpcNamespaceResolver.ResolveIndex(string namespaceValue)
        {
            return context
                .AsNotNull<IOpcNamespaceResolver>().ResolveIndex(namespaceValue);
        }

        #endregion

        #region Object Members

        /// <summary>
        /// Creates an array containing the actual data of this <see cref="OpcEventDataView"/>.
        /// </summary>
        /// <returns>
        /// The array of <see cref="object"/> representing the data of this <see cref="OpcEventDataView"/>.
        /// </returns>
        public object[] ToArray()
        {
            // One entry per stored field in received order, not per select; fields are not matched
            // by path.
            return GetData().Select(field => field.Value.AsDaldaNixObject()).ToArray();
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets the <see cref="Ua.Variant"/> values for the fields of the specified
        /// <see cref="IOpcReadOnlyNodeDataStore"/> object according to their
        /// <see cref="OpcAttribute"/> and path.
        /// </summary>
        /// <param name="dataStore">
        /// The <see cref="IOpcReadOnlyNodeDataStore"/> for which the fields are to be formatted.
        /// </param>
        /// <param name="filter">
        /// The <see cref="OpcEventFilter"/> used to format the fields of the <see cref="IOpcReadOnlyNodeDataStore"/>.
        /// </param>
        /// <returns>
        /// An <see cref="IEnumerable{T}"/> containing all the formatted fields.
        /// </returns>
        internal static Ua.Variant[] GetValues(IOpcReadOnlyNodeDataStore dataStore, OpcEventFilter filter)
        {
            var result = Array.Empty<Ua.Variant>();

            // A view maps its fields by attribute and path, so the result follows the order of the
            // given filter even when that differs from the view's own.
            if (dataStore is OpcEventDataView view)
            {
                result = view.GetValues(filter);
            }
            else
            {
                var selects = filter.SelectClause;

                // One slot per select of the given filter, in its order.
                result = new Ua.Variant[selects.Count];

                for (int i = 0; i < selects.Count; i++)
                {
                    OpcSimpleAttributeOperand select = selects[i];
                    // Each select is read from the store by attribute and path and put into stack
                    // form. A Variant is taken as is; anything else is wrapped.
                    object selectValue = dataStore.Get<object>(select.Attribute, select.NodePath).AsUaObject();

                    if (selectValue is Ua.Variant selectVariant)
                    {
                        result[i] = selectVariant;
                    }
                    else
                    {
                        result[i] = new Ua.Variant(selectValue);
                    }
                }
            }

            return result;
        }

        #endregion
        #region Private Protected Methods

        /// <summary>
        /// Never returns null here. Callers still guard against null because derived views may
        /// override this.
        /// </summary>
        private protected virtual IEnumerable<Ua.Variant> GetData()
        {
            return data ?? Array.Empty<Ua.Variant>();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the <see cref="Ua.Variant"/> value of the specified <see cref="OpcAttribute"/>
        /// and <see cref="OpcNamePath"/> inside the specified data.
        /// </summary>
        /// <param name="data">
        /// The <see cref="Ua.Variant"/> data with the values for the different <see cref="OpcNamePath"/>.
        /// </param>
        /// <param name="attribute">
        /// The <see cref="OpcAttribute"/> used to read a special attribute from the node store.
        /// </param>
        /// <param name="path">
        /// The optional <see cref="OpcNamePath"/> from which the value shall be read.
        /// </param>
        /// <returns>
        /// The <see cref="Ua.Variant"/> with the value for the specified <see cref="OpcAttribute"/>
        /// and <see cref="OpcNamePath"/>.
        /// </returns>
        private Ua.Variant GetValue(Ua.Variant[] data, OpcAttribute attribute, OpcNamePath path)
        {
            var selects = Filter.SelectClause;

            for (int i = 0; i < selects.Count; i++)
            {
                // When fewer fields arrived than there are selects, the later selects count as
                // missing. With 4 selects and 2 fields, selects 3 and 4 give Null.
                if (i >= data.Length)
                {
                    break;
                }

                OpcSimpleAttributeOperand select = selects[i];

                // Attribute and path must both match; with duplicate selects the first one wins.
                if (select.NodePath == path && select.Attribute == attribute)
                {
                    return data[i];
                }
            }

            return Ua.Variant.Null;
        }

        /// <summary>
        /// Gets the <see cref="Ua.Variant"/> values for the fields of this
        /// <see cref="OpcEventDataView"/> object according to their
        /// <see cref="OpcAttribute"/> and path.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerable{T}"/> containing all the formatted fields.
        /// </returns>
        private Ua.Variant[] GetValues(OpcEventFilter filter)
        {
            var data = GetData()?.ToArray();

            if (data == null)
            {
                // Only reached when a derived view returns null. Every select of the target filter
                // then gets Null.
                return Enumerable.Repeat(Ua.Variant.Null, filter.SelectClause.Count).ToArray();
            }

            var selects = filter.SelectClause;
            var result = new Ua.Variant[selects.Count];

            for (int i = 0; i < selects.Count; i++)
            {
                OpcSimpleAttributeOperand select = selects[i];

                // Looked up through this view's own Filter; a select it does not contain gets
                // Null.
                result[i] = GetValue(data, select.Attribute, select.NodePath);
            }

            return result;
        }

        #endregion
    }
}
