using System;
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix {
    
    /// <summary>Represents a collection of OPC results.</summary>
    /// <threadsafety instance="false" static="false" />
    public abstract class OpcResultCollection<TItem, TItemContent, TItemContentList> : OpcCollection<TItem, TItemContent, TItemContentList> where TItem : OpcResult, IOpcContainer<TItemContent> where TItemContentList : class, IList<TItemContent>, new() {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcResultCollection&lt;TItem, TItemContent, TItemContentList&gt;"/> class.
        /// </summary>
        protected OpcResultCollection() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcResultCollection&lt;TItem, TItemContent, TItemContentList&gt;"/> class.
        /// </summary>
        /// <param name="list">The generic list to be wrapped.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="list"/> is <c>null</c>.</exception>
        protected OpcResultCollection(IList<TItem> list) : base(list) { }


        /// <summary>
        /// Internal constructors wrap an existing native list directly so that items stay backed by
        /// it; the second one lets the caller run setup code on the container during construction.
        /// </summary>
        private protected OpcResultCollection(TItemContentList content) : base(content) { }
        private protected OpcResultCollection(TItemContentList content, Action<OpcCollection<TItem, TItemContent, TItemContentList>> initContainer) : base(content, initContainer) { }
    }
}
