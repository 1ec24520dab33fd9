using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Provides a read-only view onto event data.
    /// </summary>
    /// <seealso cref="IOpcReadOnlyNodeDataStore" />
    /// <seealso cref="IOpcNamespaceResolver" />
    public class OpcEventDataView : IOpcReadOnlyNodeDataStore, IOpcNamespaceResolver
    {
        private readonly OpcContext context;
        private readonly IEnumerable<Variant> data;

        /// <summary>
        /// This overload leaves data null. GetData then yields an empty sequence unless a derived
        /// class supplies its own data.
        /// </summary>
        internal OpcEventDataView(OpcContext context, OpcEventFilter filter)
        {
            Opc.ThrowIfNull(context, nameof(context));
            Opc.ThrowIfNull(filter, nameof(filter));

            this.context = context;
            Filter = filter;
        }

        internal OpcEventDataView(OpcContext context, OpcEventFilter filter, IEnumerable<Variant> data)
            : this(context, filter)
        {
            Opc.ThrowIfNull(data, nameof(data));
            this.data = data;
        }

        /// <summary>
        ///   Gets the event type ID associated with the event.
        /// </summary>
        /// <value>
        ///   The event type ID <see cref="OpcNodeId" />.
        /// </value>
        public OpcNodeId EventTypeId => Filter.GetEventTypeId(GetData().ToArray());

        /// <summary>
        ///   Gets the event filter associated with the event data.
        /// </summary>
        /// <value>
        ///   The event filter <see cref="OpcEventFilter" />.
        /// </value>
        public OpcEventFilter Filter { get; }

        /// <summary>
        ///   Creates a new event data view from event filter and data.
        /// </summary>
        /// <param name="context">
        ///   The context.
        /// </param>
        /// <param name="filter">
        ///   The event filter.
        /// </param>
        /// <param name="data">
        ///   The event data.
        /// </param>
        /// <returns>
        ///   A new event data view <see cref="OpcEventDataView" />
        ///   for the specified event filter and data.
        /// </returns>
        public static OpcEventDataView Create(OpcContext context, OpcEventFilter filter, IEnumerable<object> data)
        {
            Opc.ThrowIfNull(context, nameof(context));
            Opc.ThrowIfNull(filter, nameof(filter));
            Opc.ThrowIfNull(data, nameof(data));

            // The data is materialized once so that its length sizes the collection and indexing
            // is stable.
            var dataArray = data.ToArray();
            var valueFields = new VariantCollection(dataArray.Length);
            var selectedAttributes = filter.SelectClause;

            for (var i = 0; i < dataArray.Length; i++) {
                Variant valueField;

                var entry = dataArray[i];
                // Positions beyond the select clause, and null entries, become Variant.Null. This
                // keeps the output positions aligned with the input one for one, without dropping
                // anything.
                if (i >= selectedAttributes.Count || entry == null) {
                    valueField = Variant.Null;
                }
                else if (entry is Variant uaEntry) {
                    valueField = uaEntry;
                }
                else if (entry is OpcEventSeverity severity) {
                    valueField = new Variant((ushort) severity);
                }
                else {
                    // Other values are converted to their UA form first. The result may already be
                    // a Variant, and wrapping it again would nest it.
                    entry = entry.AsUaObject();

                    if (entry is Variant variant)
                        valueField = (Variant) entry;
                    else
                        valueField = new Variant(entry);
                }

                valueFields.Add(valueField);
            }

            return new OpcEventDataView(context, filter, valueFields);
        }

        /// <summary>
        ///   Reads the value of the attribute with <see cref="OpcAttribute.Value" />. The
        ///   name of the attribute and by that the lookup path is specified by
        ///   <paramref name="name" />.
        /// </summary>
        /// <typeparam name="T">
        ///   The type of the desired value.
        /// </typeparam>
        /// <param name="name">
        ///   The name of the attribute.
        /// </param>
        /// <returns>
        ///   The value of the attribute in the type <typeparamref name="T" />.
        /// </returns>
        public T Get<T>([CallerMemberName] string name = "")
        {
            return Get<T>(OpcAttribute.Value, name);
        }

        /// <summary>
        ///   Reads the value of the attribute with <see cref="OpcAttribute.Value" />. The
        ///   name of the attribute and by that the lookup path is specified by
        ///   <paramref name="name" />.
        /// </summary>
        /// <typeparam name="T">
        ///   The type of the desired value.
        /// </typeparam>
        /// <param name="name">
        ///   The name of the attribute.
        /// </param>
        /// <returns>
        ///   The value of the attribute in the type <typeparamref name="T" />.
        /// </returns>
        public T Get<T>(OpcName name)
        {
            return Get<T>(OpcAttribute.Value, name);
        }

        /// <summary>
        ///   Reads the value of the attribute with <paramref name="attribute" />. The
        ///   name of the attribute and by that the lookup path is specified by
        ///   <paramref name="name" />.
        /// </summary>
        /// <typeparam name="T">
        ///   The type of the desired value.
        /// </typeparam>
        /// <param name="attribute">
        ///   The attribute.
        /// </param>
        /// <param name="name">
        ///   The name of the attribute.
        /// </param>
        /// <returns>
        ///   The value of the attribute in the type <typeparamref name="T" />.
        /// </returns>
        public T Get<T>(OpcAttribute attribute, [CallerMemberName] string name = "")
        {
            // The name is parsed into an OpcName, so by default the calling member's name becomes
            // the lookup key.
            return Get<T>(attribute, OpcName.Parse(name));
        }

        /// <summary>
        ///   Reads the value of the attribute with <paramref name="attribute" />. The
        ///   name of the attribute and by that the lookup path is specified by
        ///   <paramref name="name" />.
        /// </summary>
        /// <typeparam name="T">
        ///   The type of the desired value.
        /// </typeparam>
        /// <param name="attribute">
        ///   The attribute.
        /// </param>
        /// <param name="name">
        ///   The name of the attribute.
        /// </param>
        /// <returns>
        ///   The value of the attribute in the type <typeparamref name="T" />.
        /// </returns>
        public T Get<T>(OpcAttribute attribute, OpcName name)
        {
            return Get<T>(attribute, new OpcName[] {name});
        }

        /// <summary>
        ///   Reads the value of the attribute with <paramref name="attribute" />. The
        ///   name of the attribute and by that the lookup path is specified by
        ///   <paramref name="pathElements" />.
        /// </summary>
        /// <typeparam name="T">
        ///   The type of the desired value.
        /// </typeparam>
        /// <param name="attribute">
        ///   The attribute.
        /// </param>
        /// <param name="pathElements">
        ///   The name path elements of the attribute.
        /// </param>
        /// <returns>
        ///   The value of the attribute in the type <typeparamref name="T" />.
        /// </returns>
        public T Get<T>(OpcAttribute attribute, params OpcName[] pathElements)
        {
            return Get<T>(attribute, new OpcNamePath(pathElements));
        }

        /// <summary>
        ///   Reads the value of the attribute with <paramref name="attribute" />. The
        ///   name of the attribute and by that the lookup path is specified by
        ///   <paramref name="path" />.
        /// </summary>
        /// <typeparam name="T">
        ///   The type of the desired value.
        /// </typeparam>
        /// <param name="attribute">
        ///   The attribute.
        /// </param>
        /// <param name="path">
        ///   The name path of the attribute.
        /// </param>
        /// <returns>
        ///   The value of the attribute in the type <typeparamref name="T" />.
        /// </returns>
        public T Get<T>(OpcAttribute attribute, OpcNamePath path)
        {
            Opc.ThrowIfNull(path, nameof(path));

            // A derived GetData may return null, and that is treated as no data.
            var data = GetData()?.ToArray() ?? Array.Empty<Variant>();
            var value = GetValue(data, attribute, path);
            // A missing field, or a field whose value is null, yields default(T) rather than
            // throwing.
            if (value == Variant.Null)
                return default;

            var uaType = value.TypeInfo;
            var uaValue = value.AsDaldaNixObject(uaType);

            // A value that is present but of a different type also yields default(T) instead of a
            // cast error.
            if (uaValue is T result)
                return result;

            return default;
        }

        OpcNamespace IOpcNamespaceResolver.Resolve(OpcNamespace source)
        {
            return ((IOpcNamespaceResolver) context).Resolve(source);
        }

        string IOpcNamespaceResolver.ResolveValue(int namespaceIndex)
        {
            return ((IOpcNamespaceResolver) context).ResolveValue(namespaceIndex);
        }

        int IOpcNamespaceResolver.ResolveIndex(string namespaceValue)
        {
            return ((IOpcNamespaceResolver) context).ResolveIndex(namespaceValue);
        }

        /// <summary>
        ///   Samples an array containing the current values of the items
        ///   specified by <see cref="Filter" />.
        /// </summary>
        /// <returns>
        ///   The current values as an <see cref="object" /> array.
        /// </returns>
        public object[] ToArray()
        {
            var data = GetData();
            return data.Select(field => field.Value.AsDaldaNixObject()).ToArray();
        }

        /// <summary>
        /// An event data view resolves values by matching path and attribute. Any other store is
        /// queried field by field, so the result always has one entry per select clause, in the
        /// same order.
        /// </summary>
        internal static Variant[] GetValues(IOpcReadOnlyNodeDataStore dataStore, OpcEventFilter filter)
        {
            var result = Array.Empty<Variant>();

            if (dataStore is OpcEventDataView eventData) {
                result = eventData.GetValues(filter);
            }
            else {
                var select = filter.SelectClause;
                result = new Variant[select.Count];

                for (var i = 0; i < select.Count; i++) {
                    var field = select[i];
                    var value = dataStore.Get<object>(field.Attribute, field.NodePath).AsUaObject();

                    if (value is Variant entry)
                        result[i] = entry;
                    else
                        result[i] = new Variant(value);
                }
            }

            return result;
        }

        private Variant GetValue(Variant[] data, OpcAttribute attribute, OpcNamePath path)
        {
            var select = Filter.SelectClause;

            // The data is positional against the view's own select clause. Entries past the end of
            // the data are treated as absent.
            for (var i = 0; i < select.Count; i++) {
                if (i >= data.Length)
                    break;

                var field = select[i];
                // The first field that matches both path and attribute wins, so duplicate select
                // entries resolve to the earliest position.
                if (field.NodePath == path && field.Attribute == attribute)
                    return data[i];
            }

            return Variant.Null;
        }

        /// <summary>
        /// The values are reordered to match the other filter's select clause, which may differ
        /// from this view's filter.
        /// </summary>
        private Variant[] GetValues(OpcEventFilter filter)
        {
            var data = GetData()?.ToArray();
            var select = filter.SelectClause;

            // Null data gives a result of all nulls, with one entry per select clause.
            if (data == null) {
                return Enumerable.Repeat(Variant.Null, select.Count).ToArray();
            }

            var dataArray = new Variant[select.Count];

            for (var i = 0; i < select.Count; i++) {
                var item = select[i];
                dataArray[i] = GetValue(data, item.Attribute, item.NodePath);
            }

            return dataArray;
        }

        private protected virtual IEnumerable<Variant> GetData()
        {
            return data ?? Array.Empty<Variant>();
        }
    }
}
