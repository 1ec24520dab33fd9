using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains information about the node to create within an OPC UA server.
    /// </summary>
    public class OpcNodeModel
    {
        /// <summary>
        /// Built lazily on first access of the matching static property and then reused by every
        /// caller.
        /// </summary>
        private static volatile OpcNodeModel CreateInstance;
        private static volatile OpcNodeModel OmitInstance;
        private static volatile OpcNodeModel NoneInstance;

        /// <summary>
        /// Keyed by child name. It stays null for models built with the directive-only constructor
        /// (None, the Create model and the Omit model), so they have no explicit children.
        /// </summary>
        private readonly Dictionary<OpcName, OpcNodeModel> children;
        /// <summary>
        /// Null when the source node supplies no modelling rule; the optional-related methods treat
        /// such children as optional.
        /// </summary>
        private readonly OpcModellingRule? rule;

        private Dictionary<OpcAttribute, object> attributes;
        /// <summary>
        /// Returned by Child for any name that has no explicit entry. SetDefault sets it, and null
        /// means the lookup falls back to None.
        /// </summary>
        private OpcNodeModel childrenDefault;

        private OpcNodeModel(OpcName name, OpcModellingDirective directive)
        {
            this.Name = name;
            this.Directive = directive;
        }

        private OpcNodeModel(OpcName name, IEnumerable<OpcNodeModel> children)
            : this(name, OpcModellingDirective.Default)
        {
            // Enumerates eagerly, so the whole subtree from OfNode is built here. Duplicate child
            // names make ToDictionary throw.
            this.children = children.ToDictionary(child => child.Name);
        }

        private OpcNodeModel(OpcName name, IEnumerable<OpcNodeModel> children, OpcModellingRule? rule)
            : this(name, children)
        {
            this.rule = rule;

            // Mandatory children start as Create. Every other rule, or no rule, keeps the Default
            // directive set by the chained constructor.
            if (this.rule == OpcModellingRule.Mandatory || this.rule == OpcModellingRule.MandatoryPlaceholder)
            {
                this.Directive = OpcModellingDirective.Create;
            }
        }

        /// <summary>
        /// Gets an empty <see cref="OpcNodeModel"/> that represents no model.
        /// </summary>
        public static OpcNodeModel None
        {
            get
            {
                // None has no children and no default, so Child called on None always returns None
                // again.
                if (OpcNodeModel.NoneInstance == null)
                {
                    OpcNodeModel.NoneInstance = new OpcNodeModel(OpcName.Null, OpcModellingDirective.Default);
                }

                return OpcNodeModel.NoneInstance;
            }
        }

        internal static OpcNodeModel CreateModel
        {
            get
            {
                if (OpcNodeModel.CreateInstance == null)
                {
                    // This shared instance becomes childrenDefault for every model that uses
                    // CreateByDefault, so all of those models see the same object.
                    OpcNodeModel.CreateInstance = new OpcNodeModel((OpcName)"[Create]", OpcModellingDirective.Create);
                }

                return OpcNodeModel.CreateInstance;
            }
        }

        internal static OpcNodeModel OmitModel
        {
            get
            {
                if (OpcNodeModel.OmitInstance == null)
                {
                    OpcNodeModel.OmitInstance = new OpcNodeModel((OpcName)"[Omit]", OpcModellingDirective.Omit);
                }

                return OpcNodeModel.OmitInstance;
            }
        }

        /// <summary>
        /// Gets the directive applied to the <see cref="OpcNodeModel"/>.
        /// </summary>
        public OpcModellingDirective Directive { get; private set; }

        /// <summary>
        /// Gets the name of the <see cref="OpcNodeModel"/>.
        /// </summary>
        public OpcName Name { get; }

        /// <summary>
        /// Gets the node's access level attribute.
        /// </summary>
        internal OpcAccessLevel AccessLevel => this.GetAttribute<OpcAccessLevel>(OpcAttribute.AccessLevel);

        /// <summary>
        /// Gets the node's array dimensions attribute.
        /// </summary>
        internal OpcArrayDimensions ArrayDimensions => this.GetAttribute<OpcArrayDimensions>(OpcAttribute.ArrayDimensions);

        /// <summary>
        /// Gets the node's data type node identifier attribute.
        /// </summary>
        internal OpcNodeId DataTypeId => this.GetAttribute<OpcNodeId>(OpcAttribute.DataType);

        /// <summary>
        /// Gets the node's description attribute.
        /// </summary>
        internal OpcText Description => this.GetAttribute<OpcText>(OpcAttribute.Description);

        /// <summary>
        /// Gets the node's display name attribute.
        /// </summary>
        internal OpcText DisplayName => this.GetAttribute<OpcText>(OpcAttribute.DisplayName);

        /// <summary>
        /// Gets the node's user access level attribute.
        /// </summary>
        internal OpcAccessLevel UserAccessLevel => this.GetAttribute<OpcAccessLevel>(OpcAttribute.UserAccessLevel);

        /// <summary>
        /// Gets the node's user write access attribute.
        /// </summary>
        internal OpcAttributeWriteAccess UserWriteAccess => this.GetAttribute<OpcAttributeWriteAccess>(OpcAttribute.UserWriteAccess);

        /// <summary>
        /// Gets the node's value attribute.
        /// </summary>
        internal object Value => this.GetAttribute<object>(OpcAttribute.Value);

        /// <summary>
        /// Gets the node's value rank attribute.
        /// </summary>
        internal int ValueRank => this.GetAttribute<int>(OpcAttribute.ValueRank);

        /// <summary>
        /// Gets the node's write access attribute.
        /// </summary>
        internal OpcAttributeWriteAccess WriteAccess => this.GetAttribute<OpcAttributeWriteAccess>(OpcAttribute.WriteAccess);

        /// <summary>
        /// Creates a default <see cref="OpcNodeModel"/> from the specified node type.
        /// </summary>
        /// <returns>
        /// A new instance of the <see cref="OpcNodeModel"/> class.
        /// </returns>
        public static OpcNodeModel Of(IOpcNodeTypeInfo nodeType)
        {
            Guard.NotNull(nodeType);

            // The root model gets no rule and the Default directive. Only its members are turned
            // into children.
            return new OpcNodeModel(nodeType.Name, nodeType.GetMembers().Select(OpcNodeModel.OfNode));
        }

        /// <summary>
        /// Gets the child of this <see cref="OpcNodeModel"/> instance with the specified name.
        /// </summary>
        public OpcNodeModel Child(OpcName name)
        {
            Guard.NotNull(name);

            // Models without explicit children still answer lookups through their default, so this
            // method returns a model even for unknown names.
            if (this.children == null)
            {
                return this.childrenDefault ?? OpcNodeModel.None;
            }

            OpcNodeModel child;

            // Unknown names resolve to the default. For example, after OmitByDefault, Child("X")
            // returns the shared Omit model.
            if (this.children.TryGetValue(name, out child))
            {
                return child;
            }

            return this.childrenDefault ?? OpcNodeModel.None;
        }

        /// <summary>
        /// Gets the collection of children for the current <see cref="OpcNodeModel"/>.
        /// </summary>
        /// <returns>
        /// The collection of child <see cref="OpcNodeModel"/> instances.
        /// </returns>
        public IEnumerable<OpcNodeModel> Children()
        {
            if (this.children == null)
            {
                return Array.Empty<OpcNodeModel>();
            }

            // Returns the live dictionary view. Adding children through CreateLike while
            // enumerating it throws InvalidOperationException.
            return this.children.Values;
        }

        /// <summary>
        /// Gets the collection of children for the current <see cref="OpcNodeModel"/> with the specified
        /// modelling rule applied.
        /// </summary>
        /// <returns>
        /// The collection of child <see cref="OpcNodeModel"/> instances with the rule applied.
        /// </returns>
        public IEnumerable<OpcNodeModel> ChildrenWith(OpcModellingRule rule)
        {
            if (this.children == null)
            {
                yield break;
            }

            foreach (OpcNodeModel child in this.children.Values)
            {
                // The comparison is on a nullable rule, so children without a rule never match.
                if (child.rule == rule)
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Sets the <see cref="OpcNodeModel.Directive"/> property of the child model,
        /// found via the specified <paramref name="name"/>, to 
        /// <see cref="OpcModellingDirective.Create"/>.
        /// </summary>
        /// <returns>
        /// The current <see cref="OpcNodeModel"/> instance to support method chaining.
        /// </returns>
        public OpcNodeModel Create(OpcName name)
        {
            Guard.NotNull(name);

            OpcNodeModel.SetDirective(this, name, OpcModellingDirective.Create, false);

            return this;
        }

        /// <summary>
        /// Sets the <see cref="OpcNodeModel.Directive"/> property of the child model,
        /// found via the specified <paramref name="name"/>, to 
        /// <see cref="OpcModellingDirective.Create"/> and its children if 
        /// <paramref name="recursive"/> is <see langword="true"/>.
        /// </summary>
        /// <returns>
        /// The current <see cref="OpcNodeModel"/> instance to support method chaining.
        /// </returns>
        public OpcNodeModel Create(OpcName name, bool recursive)
        {
            Guard.NotNull(name);

            OpcNodeModel.SetDirective(this, name, OpcModellingDirective.Create, recursive);

            return this;
        }

        /// <summary>
        /// Sets the <see cref="OpcNodeModel.Directive"/> property of each child 
        /// for the current <see cref="OpcNodeModel"/> instance to 
        /// <see cref="OpcModellingDirective.Create"/>.
        /// </summary>
        /// <returns>
        /// The current <see cref="OpcNodeModel"/> instance to support method chaining.
        /// </returns>
        public OpcNodeModel CreateByDefault()
        {
            return this.CreateByDefault(false);
        }

        /// <summary>
        /// Sets the <see cref="OpcNodeModel.Directive"/> property of each child 
        /// for the current <see cref="OpcNodeModel"/> instance to 
        /// <see cref="OpcModellingDirective.Create"/> and its children if 
        /// <paramref name="recursive"/> is <see langword="true"/>.
        /// </summary>
        /// <returns>
        /// The current <see cref="OpcNodeModel"/> instance to support method chaining.
        /// </returns>
        public OpcNodeModel CreateByDefault(bool recursive)
        {
            return this.SetDefault(OpcModellingDirective.Create, recursive);
        }

        /// <summary>
        /// Sets the <see cref="OpcNodeModel.Directive"/> property of each child 
        /// whose name matches the specified <paramref name="predicate"/>  for the 
        /// current <see cref="OpcNodeModel"/> to <see cref="OpcModellingDirective.Create"/>.
        /// </summary>
        /// <returns>
        /// The current <see cref="OpcNodeModel"/> instance to support method chaining.
        /// </returns>
        public OpcNodeModel CreateIf(Func<OpcName, bool> predicate)
        {
            Guard.NotNull(predicate);

            // The path passed in is the root path combined with one child name, so FirstOrDefault
            // is that child's name.
            OpcNodeModel.SetDirectiveIf(this, OpcNamePath.Empty, path => predicate(path.FirstOrDefault()), OpcModellingDirective.Create, false);

            return this;
        }

        /// <summary>
        /// Sets the <see cref="OpcNodeModel.Directive"/> property of each child 
        /// whose name matches the specified <paramref name="predicate"/> and its 
        /// children for the current <see cref="OpcNodeModel"/> to 
        /// <see cref="OpcModellingDirective.Create"/> if 
        /// <paramref name="recursive"/> is <see langword="true"/>.
        /// </summary>
        /// <returns>
        /// The current <see cref="OpcNodeModel"/> instance to support method chaining.
        /// </returns>
        public OpcNodeModel CreateIf(Func<OpcNamePath, bool> predicate, bool recursive)
        {
            Guard.NotNull(predicate);

            // The predicate is given the whole path from this model down to the child, including
            // during recursive descent.
            OpcNodeModel.SetDirectiveIf(this, OpcNamePath.Empty, predicate, OpcModellingDirective.Create, recursive);

            return this;
        }

        /// <summary>
        /// Adds nodes defined by the matching node.
        /// </summary>
        public OpcNodeModel CreateLike(IOpcNodeInfo node)
        {
            Guard.NotNull(node);

            // Requires a model built from a node type or node; models with a null children
            // dictionary throw here.
            foreach (IOpcNodeInfo child in node.Children())
            {
                OpcNodeModel childModel;

                if (this.children.TryGetValue(child.Name, out childModel))
                {
                    // An existing child is switched to Create and then merged recursively with the
                    // matching node's children.
                    childModel.Directive = OpcModellingDirective.Create;
                    childModel.CreateLike(child);
                    continue;
                }

                // A child that is not yet in the model is added with the directive derived from
                // its own rule, which is Create only for mandatory rules.
                this.children.Add(child.Name, OpcNodeModel.OfNode(child));
            }

            return this;
        }

        /// <summary>
        /// Sets the <see cref="OpcNodeModel.Directive"/> property of each optional child 
        /// for the current <see cref="OpcNodeModel"/> to <see cref="OpcModellingDirective.Create"/>.
        /// </summary>
        /// <returns>
        /// The current <see cref="OpcNodeModel"/> instance to support method chaining.
        /// </returns>
        public OpcNodeModel CreateOptionals()
        {
            foreach (OpcNodeModel child in this.children.Values)
            {
                // Children without a rule count as optional. This method does not descend into
                // grandchildren.
                if (child.rule.HasValue && child.rule.Value != OpcModellingRule.Optional)
                {
                    continue;
                }

                child.Directive = OpcModellingDirective.Create;
            }

            return this;
        }

        /// <summary>
        /// Sets the <see cref="OpcNodeModel.Directive"/> property of each child 
        /// for the current <see cref="OpcNodeModel"/> instance to 
        /// <see cref="OpcModellingDirective.Omit"/>.
        /// </summary>
        /// <returns>
        /// The current <see cref="OpcNodeModel"/> instance to support method chaining.
        /// </returns>
        public OpcNodeModel OmitByDefault()
        {
            return this.OmitByDefault(false);
        }

        /// <summary>
        /// Sets the <see cref="OpcNodeModel.Directive"/> property of each child 
        /// for the current <see cref="OpcNodeModel"/> instance to 
        /// <see cref="OpcModellingDirective.Omit"/> and its children if 
        /// <paramref name="recursive"/> is <see langword="true"/>.
        /// </summary>
        /// <returns>
        /// The current <see cref="OpcNodeModel"/> instance to support method chaining.
        /// </returns>
        public OpcNodeModel OmitByDefault(bool recursive)
        {
            return this.SetDefault(OpcModellingDirective.Omit, recursive);
        }

        /// <summary>
        /// Sets the <see cref="OpcNodeModel.Directive"/> property of each optional child 
        /// of the <see cref="OpcNodeModel"/> instance to 
        /// <see cref="OpcModellingDirective.Omit"/>.
        /// </summary>
        /// <returns>
        /// The current <see cref="OpcNodeModel"/> instance to support method chaining.
        /// </returns>
        public OpcNodeModel OmitOptionals()
        {
            return this.OmitOptionals(false);
        }

        /// <summary>
        /// Sets the <see cref="OpcNodeModel.Directive"/> property of each optional child 
        /// of the <see cref="OpcNodeModel"/> instance to <see cref="OpcModellingDirective.Omit"/>
        /// and each optional of the child if <paramref name="recursive"/> is <see langword="true"/>.
        /// </summary>
        /// <returns>
        /// The current <see cref="OpcNodeModel"/> instance to support method chaining.
        /// </returns>
        public OpcNodeModel OmitOptionals(bool recursive)
        {
            foreach (OpcNodeModel child in this.children.Values)
            {
                // Children without a rule count as optional, just as in CreateOptionals.
                if (!child.rule.HasValue || child.rule.Value == OpcModellingRule.Optional)
                {
                    child.Directive = OpcModellingDirective.Omit;
                }

                // Recursion visits every child, including mandatory ones whose directive was left
                // unchanged.
                if (recursive)
                {
                    child.OmitOptionals(recursive);
                }
            }

            return this;
        }

        /// <summary>
        /// Returns a string that represents the current <see cref="OpcNodeModel"/> object.
        /// </summary>
        /// <returns>
        /// A string that represents the current <see cref="OpcNodeModel"/> object.
        /// </returns>
        public override string ToString()
        {
            // Output forms: "Name" when there is no rule, "Name [Optional]" for the Default
            // directive, and "Name [Optional: Create]" otherwise.
            if (!this.rule.HasValue)
            {
                return this.Name.ToString();
            }

            OpcModellingDirective directive = this.Directive;

            if (directive == OpcModellingDirective.Default)
            {
                return String.Format("{0} [{1}]", this.Name, this.rule);
            }

            return $"{this.Name} [{this.rule}: {directive}]";
        }

        internal bool HasAttribute(OpcAttribute attribute)
        {
            if (this.attributes == null)
            {
                return false;
            }

            return this.attributes.ContainsKey(attribute);
        }

        internal bool HasAnyAttribute(params OpcAttribute[] attributes)
        {
            if (this.attributes == null)
            {
                return false;
            }

            // A null or empty argument list means "has any attribute at all".
            if (attributes == null || attributes.Length == 0)
            {
                return this.attributes.Count > 0;
            }

            for (int i = 0; i < attributes.Length; i++)
            {
                if (this.attributes.ContainsKey(attributes[i]))
                {
                    return true;
                }
            }

            return false;
        }

        internal bool TryGetAttribute<T>(OpcAttribute attribute, out T value)
        {
            value = default;

            if (this.attributes == null)
            {
                return false;
            }

            object attributeValue;

            // A missing entry, a type mismatch or a stored null all yield false, with value left
            // at its default.
            if (this.attributes.TryGetValue(attribute, out attributeValue) && attributeValue is T)
            {
                T typedAttributeValue = (T)attributeValue;
                value = typedAttributeValue;
                return true;
            }

            return false;
        }

        private static OpcNodeModel OfNode(IOpcNodeInfo node)
        {
            Guard.NotNull(node);

            // Nodes that do not implement IOpcNodeModellingOrder get a null rule.
            OpcModellingRule? rule = default;

            if (node is IOpcNodeModellingOrder nodeModelling)
            {
                rule = nodeModelling.Rule;
            }

            OpcNodeModel model = new OpcNodeModel(
                node.Name,
                children: node.Children().Select(OpcNodeModel.OfNode),
                rule);

            model.SetAttribute(OpcAttribute.DisplayName, node.DisplayName);
            model.SetAttribute(OpcAttribute.Description, node.Description);
            model.SetAttribute(OpcAttribute.WriteAccess, node.WriteAccess);
            // The user write access is seeded from the node's WriteAccess because the node
            // supplies no separate user value.
            model.SetAttribute(OpcAttribute.UserWriteAccess, node.WriteAccess);

            IOpcVariableNodeInfo variable = node as IOpcVariableNodeInfo;

            // A container wrapping a stack instance state is wrapped again to test whether it is a
            // variable. If it is not, only the common attributes are stored.
            if (variable == null && node is IOpcContainer<Opc.Ua.BaseInstanceState> container)
            {
                variable = OpcNodeLight.Create(container.Content) as IOpcVariableNodeInfo;
            }

            if (variable != null)
            {
                model.SetAttribute(OpcAttribute.DataType, variable.DataTypeId);
                model.SetAttribute(OpcAttribute.ArrayDimensions, variable.ArrayDimensions);
                model.SetAttribute(OpcAttribute.ValueRank, variable.ValueRank);
                model.SetAttribute(OpcAttribute.Value, variable.Value);
                model.SetAttribute(OpcAttribute.AccessLevel, variable.AccessLevel);
                // The user access level is seeded from AccessLevel because the variable supplies
                // no separate user value.
                model.SetAttribute(OpcAttribute.UserAccessLevel, variable.AccessLevel);
            }

            return model;
        }

        private static void SetDirective(OpcNodeModel model, OpcName name, OpcModellingDirective directive, bool recursive)
        {
            OpcNodeModel child = model.Child(name);

            if (child != null)
            {
                child.Directive = directive;

                if (recursive)
                {
                    foreach (OpcNodeModel sub in child.Children())
                    {
                        OpcNodeModel.SetDirective(child, sub.Name, directive, recursive);
                    }
                }
            }
        }

        private static void SetDirectiveIf(OpcNodeModel model, OpcNamePath path, Func<OpcNamePath, bool> predicate, OpcModellingDirective directive, bool recursive)
        {
            foreach (OpcNodeModel child in model.children.Values)
            {
                // The path runs from the model where the walk started down to this child.
                OpcNamePath fullPath = OpcNamePath.Combine(path, child.Name);

                // A child that does not match is skipped along with its whole subtree, even when
                // recursive is set.
                if (!predicate(fullPath))
                {
                    continue;
                }

                child.Directive = directive;

                if (recursive)
                {
                    OpcNodeModel.SetDirectiveIf(child, fullPath, predicate, directive, recursive);
                }
            }
        }

        private T GetAttribute<T>(OpcAttribute attribute)
        {
            if (this.attributes == null)
            {
                return default(T);
            }

            object attributeValue;

            // A missing entry or a type mismatch gives default(T). For example, ValueRank reads 0
            // when it was never set.
            if (this.attributes.TryGetValue(attribute, out attributeValue) && attributeValue is T)
            {
                T typedAttributeValue = (T)attributeValue;
                return typedAttributeValue;
            }

            return default(T);
        }

        private OpcNodeModel SetAttribute(OpcAttribute attribute, object value)
        {
            // The dictionary is allocated on first write, so models without attributes never hold
            // one.
            if (this.attributes == null)
            {
                this.attributes = new Dictionary<OpcAttribute, object>();
            }

            // Null values are stored as entries, so HasAttribute returns true for them while the
            // typed getters return the default.
            this.attributes[attribute] = value;

            return this;
        }

        private OpcNodeModel SetDefault(OpcModellingDirective directive, bool recursive)
        {
            // Default clears the fallback, so unknown names resolve to None again.
            if (directive == OpcModellingDirective.Default)
            {
                this.childrenDefault = null;
            }
            else if (directive == OpcModellingDirective.Create)
            {
                this.childrenDefault = OpcNodeModel.CreateModel;
            }
            else if (directive == OpcModellingDirective.Omit)
            {
                this.childrenDefault = OpcNodeModel.OmitModel;
            }

            if (recursive)
            {
                // Only explicit children are visited. This requires a non-null children
                // dictionary.
                foreach (OpcNodeModel child in this.children.Values)
                {
                    child.SetDefault(directive, recursive);
                }
            }

            return this;
        }
    }
}
