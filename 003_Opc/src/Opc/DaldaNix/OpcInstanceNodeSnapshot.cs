using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Opc.Ua;

namespace Opc.DaldaNix {

        /// Represents a single OPC node instance snapshot.
        public class OpcInstanceNodeSnapshot : IOpcContainer<InstanceStateSnapshot>, IOpcContainer, IOpcReadOnlyNodeDataStore, IOpcNamespaceResolver {

                internal OpcInstanceNodeSnapshot(OpcContext context, InstanceStateSnapshot content) {

                        Guard.ThrowIfNullDeep(context, nameof(context), false);
                        Guard.ThrowIfNullDeep(content, nameof(content), false);

                        this.context = context;
                        this.content = content;
                        // The back-reference to this wrapper lets GetOrCreate return this same
                        // wrapper for the same stack snapshot instead of creating a second one.
                        this.content.Handle = this;
                }

                InstanceStateSnapshot IOpcContainer<InstanceStateSnapshot>.Content {

                        get {
                                return content;
                        }
                }

                Object IOpcContainer.Content {

                        get {
                                return content;
                        }
                }

                /// Gets or sets a user-defined object that contains data to associate with this
                /// instance.
                public Object Tag { get; set; }

                /// Gets the value of the specified property name of the OPC node snapshot.
                ///  The name of the OPC attribute node.
                /// A T object containing the requested property value.
                public T Get<T>([CallerMemberName] String name = "") {

                        // With no name given, CallerMemberName supplies the name of the calling
                        // property, so a property such as "HighLimit" reads the child node of that
                        // name.
                        return Get<T>(OpcAttribute.Value, name);
                }

                /// Gets the value of the specified property name of the OPC node snapshot.
                ///  The name of the OPC attribute node.
                /// A T object containing the requested property value.
                public T Get<T>(OpcName name) {

                        return Get<T>(OpcAttribute.Value, name);
                }

                /// Gets the value of the specified OPC attribute.
                ///  The OPC attribute to get the value for.
                ///  The name of the OPC attribute node.
                /// A T object containing the requested property value.
                public T Get<T>(OpcAttribute attribute, [CallerMemberName] String name = "") {

                        // The string is parsed as a qualified name, so it may carry a namespace
                        // prefix. A string that cannot be parsed throws FormatException.
                        return Get<T>(attribute, OpcName.Parse(name));
                }

                /// Gets the value of the specified OPC attribute and name.
                ///  The OPC attribute to get the value for.
                ///  The name of the OPC attribute node.
                /// A T object containing the requested property value.
                public T Get<T>(OpcAttribute attribute, OpcName name) {

                        return Get<T>(attribute, new[] { name });
                }

                /// Gets the value of the specified OPC attribute and name path.
                ///  The OPC attribute to get the value for.
                ///  The names of the OPC attribute nodes.
                /// A T object containing the requested property value.
                public T Get<T>(OpcAttribute attribute, params OpcName[] pathElements) {

                        return Get<T>(attribute, new OpcNamePath(pathElements));
                }

                /// Gets the value of the specified OPC attribute and name path.
                ///  The OPC attribute to get the value for.
                ///  The path of the OPC attribute node.
                /// A T object containing the requested property value.
                public T Get<T>(OpcAttribute attribute, OpcNamePath path) {

                        Guard.ThrowIfNullDeep(path, nameof(path), false);

                        var snapshot = content;
                        // The path is resolved as a chain of child browse names under the
                        // snapshot. NumericRange.Empty asks for the whole value, not a slice of an
                        // array.
                        var value = snapshot.GetAttributeValue(null, null, (IList<QualifiedName>)path.ToQualifiedNames(), (UInt32)attribute, NumericRange.Empty);
                        value = ValueConverter.FromStackValue(value);

                        // The value is checked against T after conversion from the stack type. A
                        // value that is missing or of another type gives default(T), for example
                        // 0.0 for Double, and never throws a cast error.
                        if (value is T) {
                                var data = (T)value;
                                return data;
                        }

                        return default(T);
                }

                OpcNamespace IOpcNamespaceResolver.Resolve(OpcNamespace nameNamespace) {

                        // Namespace resolution is passed on to the context the snapshot was
                        // created with.
                        return ObjectExtensions.Identity<IOpcNamespaceResolver>((IOpcNamespaceResolver)context).Resolve(nameNamespace);
                }

                String IOpcNamespaceResolver.ResolveValue(Int32 namespaceIndex) {

                        return ObjectExtensions.Identity<IOpcNamespaceResolver>((IOpcNamespaceResolver)context).ResolveValue(namespaceIndex);
                }

                Int32 IOpcNamespaceResolver.ResolveIndex(String namespaceUri) {

                        return ObjectExtensions.Identity<IOpcNamespaceResolver>((IOpcNamespaceResolver)context).ResolveIndex(namespaceUri);
                }

                internal static OpcInstanceNodeSnapshot GetOrCreate(OpcContext context, InstanceStateSnapshot content) {

                        Guard.ThrowIfNullDeep(context, nameof(context), false);
                        Guard.ThrowIfNullDeep(content, nameof(content), false);

                        // Reusing the wrapper stored in Handle keeps one wrapper per stack
                        // snapshot, so a Tag set on it is seen by everyone who holds it.
                        if (content.Handle is OpcInstanceNodeSnapshot nodeContainer) {
                                return nodeContainer;
                        }

                        return new OpcInstanceNodeSnapshot(context, content);
                }

                private readonly InstanceStateSnapshot content;
                private readonly OpcContext context;
        }
}
