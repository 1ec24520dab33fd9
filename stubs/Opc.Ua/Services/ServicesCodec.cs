// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections;

namespace Opc.Ua
{
    /// <summary>Shared pieces of the service structures: their XML namespace, field equality and deep copies.</summary>
    internal static class ServicesCodec
    {
        public const string Xsd = "http://opcfoundation.org/UA/2008/02/Types.xsd";

        /// <summary>
        /// Compares two field values: encodeables by IsEqual, lists and byte strings item by item; null
        /// equals what equals null (a null node id, an empty text, an extension object without a body).
        /// </summary>
        public static bool Eq(object a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a == null) return b.Equals(null) || b is ExtensionObject eb && eb.Body == null;
            if (b == null) return a.Equals(null) || a is ExtensionObject ea && ea.Body == null;
            if (a is IEncodeable e) return b is IEncodeable f && e.IsEqual(f);
            if (a is IList x && b is IList y && !(a is string))
            {
                if (x.Count != y.Count) return false;
                for (int i = 0; i < x.Count; i++)
                {
                    if (!Eq(x[i], y[i])) return false;
                }
                return true;
            }
            return a.Equals(b);
        }

        /// <summary>Copies a field value deeply: lists get a new list of copied items, cloneables a clone.</summary>
        public static object Copy(object value)
        {
            switch (value)
            {
                case null: return null;
                case Array array: return array.Clone();
                case IList list:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Copy(item));
                    return copy;
                case ICloneable cloneable: return cloneable.Clone();
                default: return value;
            }
        }

        /// <summary>Fills a typed collection from the array a decoder returned.</summary>
        public static TList ToList<TList, T>(Array values) where TList : System.Collections.Generic.List<T>, new()
        {
            var list = new TList();
            if (values != null)
            {
                foreach (var item in values) list.Add((T)item);
            }
            return list;
        }
    }
}
