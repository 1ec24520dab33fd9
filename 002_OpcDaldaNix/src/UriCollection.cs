/*
 * Ordered, indexable list of Uri values built on Collection<Uri>.
 */
namespace Opc.DaldaNix
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Opc.Ua;

	public class UriCollection : Collection<Uri>
	{
		public UriCollection()
		{
		}

		/// <summary>
		/// The given list is wrapped, not copied, so later changes to it show through this
		/// collection.
		/// </summary>
		public UriCollection(IList<Uri> list) : base(list)
		{
		}
	}
}
