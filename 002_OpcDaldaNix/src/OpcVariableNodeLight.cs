/*
 * Lightweight read view over a BaseVariableState. When the state belongs to an OpcVariableNode,
 * ArrayDimensions and DataTypeId come from that node. Otherwise those two values are cached
 * wrappers, rebuilt whenever the state holds a different underlying object. Value unwraps
 * ExtensionObject payloads so callers receive the decoded body instead of the envelope.
 */
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay( "{Category}, Name = {DisplayName}, Value = {Value}" )]
    internal class OpcVariableNodeLight : OpcNodeLight, IOpcVariableNodeInfo, IOpcNodeContainer<BaseVariableState>
    {
        private readonly BaseVariableState content;
        private OpcArrayDimensions arrayDimensions;
        private OpcNodeId dataTypeId;

        protected internal OpcVariableNodeLight(BaseVariableState content)
            : base(content)
        {
            OpcValidation.Validate(content, nameof(content));
            this.content = content;

            var valueDimensions = content.ArrayDimensions;
            if (valueDimensions != null)
            {
                // Wraps the dimensions once up front; the getter later replaces this wrapper if
                // the state's dimensions object changes.
                arrayDimensions = new OpcArrayDimensions(valueDimensions);
            }
        }

        public OpcArrayDimensions ArrayDimensions
        {
            get
            {
                if (this.content.GetNode() is OpcVariableNode owner)
                {
                    return owner.ArrayDimensions;
                }

                // Compared by reference, so the wrapper is rebuilt only when the state's
                // ArrayDimensions instance is replaced, not when that same collection is modified;
                // a null state value with no wrapper returns null.
                if (!ReferenceEquals(this.arrayDimensions?.GetContent(), content.ArrayDimensions))
                {
                    this.arrayDimensions = new OpcArrayDimensions(content.ArrayDimensions);
                }

                return this.arrayDimensions;
            }
        }

        public OpcAccessLevel AccessLevel => (OpcAccessLevel)this.content.AccessLevel;

        BaseVariableState IOpcContainer<BaseVariableState>.Content => this.content;

        public OpcNodeId DataTypeId
        {
            get
            {
                if (this.content.GetNode() is OpcVariableNode owner)
                {
                    return owner.DataTypeId;
                }

                // Same reference check as ArrayDimensions: a new DataType object on the state
                // produces a fresh presenter, while an unchanged one reuses the cached presenter.
                if (!ReferenceEquals(this.dataTypeId?.GetContent(), content.DataType))
                {
                    this.dataTypeId = content.DataType.AsPresenter();
                }

                return this.dataTypeId;
            }
        }

        public OpcAccessLevel UserAccessLevel => (OpcAccessLevel)this.content.UserAccessLevel;

        public object Value
        {
            get
            {
                var value = this.content.Value;
                if (value == null)
                {
                    return null;
                }

                // A single ExtensionObject yields its Body; an ExtensionObject array yields a new
                // object array of the bodies; every other value is returned unchanged.
                if (value is ExtensionObject single)
                {
                    return single.Body;
                }

                if (value is ExtensionObject[] collection)
                {
                    return collection.Select(entry => entry.Body).ToArray();
                }

                return value;
            }
        }

        public int ValueRank => this.content.ValueRank;
    }
}
