using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Opc.Ua;
namespace Opc.DaldaNix
{
    /// <summary>Represents a collection of <see cref="Opc.DaldaNix.OpcResult" /> values, in zero-based order.</summary>
    public class OpcResultCollection : OpcResultCollection<OpcResult, ServiceResult, List<ServiceResult>>
    {
        /// <summary>
        /// Never assigned in this class, so items made here get no locale unless SetLocale is
        /// called on them later.
        /// </summary>
        private ServiceId? locale;

        public OpcResultCollection()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="Opc.DaldaNix.OpcResultCollection" /> class by copying the elements from the specified <paramref name="list" />.</summary>
        /// <param name="list">An instance of the <see cref="System.Collections.Generic.IList`1" /> interface that is used as a wrapped list of items.</param>
        /// <exception cref="System.ArgumentNullException">The value of <paramref name="list" /> is null.</exception>
        public OpcResultCollection(IList<OpcResult> list) : base(list)
        {
        }

        private protected override OpcResult CreateItem(ServiceResult content)
        {
            // Items the base collection creates from stack results are wrapped with this
            // collection's locale, inner results included.
            return new OpcResult(content, this.locale);
        }
    }

    /// <summary>Defines a generic class for collections of result values, in zero-based order.</summary>
    /// <typeparam name="TItem">The type of the elements as a wrapper for items.</typeparam>
    /// <typeparam name="TItemContent">The type of the elements contained as the real OPC items.</typeparam>
    public abstract class OpcResultCollection<TItem, TItemContent, TItemContentList> : OpcCollection<TItem, TItemContent, TItemContentList> where TItem : OpcResult, IOpcContainer<TItemContent> where TItemContentList : class, IList<TItemContent>, new()
    {
        protected OpcResultCollection()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="Opc.DaldaNix.OpcResultCollection" /> class by copying the elements from the specified <paramref name="list" />.</summary>
        /// <param name="list">An instance of the <see cref="System.Collections.Generic.IList`1" /> interface that is used as a wrapped list of items.</param>
        /// <exception cref="System.ArgumentNullException">The value of <paramref name="list" /> is null.</exception>
        protected OpcResultCollection(IList<TItem> list) : base(list)
        {
        }

        private protected OpcResultCollection(TItemContentList contentList) : base(contentList)
        {
        }

        /// <summary>
        /// The initializer is passed on to the base collection unchanged. What it does and when it
        /// runs are decided there.
        /// </summary>
        private protected OpcResultCollection(TItemContentList contentList, Action<OpcCollection<TItem, TItemContent, TItemContentList>> initializer) : base(contentList, initializer)
        {
        }
    }

    /// <summary>Provides the base class for a generic read-only <see cref="Opc.DaldaNix.OpcResultCollection" />.</summary>
    public class OpcResultReadOnlyCollection : ReadOnlyCollection<OpcResult>
    {
        /// <summary>Initializes a new instance of the <see cref="Opc.DaldaNix.OpcResultReadOnlyCollection" /> class that is a read-only wrapper around the specified <paramref name="list" />.</summary>
        /// <param name="list">The list to wrap.</param>
        /// <exception cref="System.ArgumentNullException">The value of <paramref name="list" /> is null.</exception>
        public OpcResultReadOnlyCollection(IList<OpcResult> list) : base(list)
        {
        }
    }
}
