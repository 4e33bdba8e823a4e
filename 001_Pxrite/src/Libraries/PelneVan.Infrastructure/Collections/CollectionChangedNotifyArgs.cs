/*
 * Describes one change to a collection: a clear, made by the single-argument constructor with the
 * removed items, or an add, remove or replace carrying old and new positions and values.
 */
using System.Collections.Generic;
using PelneVan.Core;

namespace PelneVan.Collections
{
	public class CollectionChangedNotifyArgs<T> : NotifyArgs
	{
		/// <summary>
		/// For a clear, the index and item properties stay at 0 and default(T).
		/// </summary>
		public CollectionChangedNotifyArgs(IEnumerable<T> clearedItems)
		{
			this.Action = CollectionChangedAction.Clear;
			this.ClearedItems = clearedItems;
		}

		public CollectionChangedNotifyArgs(CollectionChangedAction action, int oldItemIndex, T oldItem, int newItemIndex, T newItem)
		{
			this.Action = action;
			this.OldItemIndex = oldItemIndex;
			this.OldItem = oldItem;
			this.NewItemIndex = newItemIndex;
			this.NewItem = newItem;
		}

		public CollectionChangedAction Action
		{
			get;
			private set;
		}

		public IEnumerable<T> ClearedItems
		{
			get;
			private set;
		}

		public int OldItemIndex
		{
			get;
			private set;
		}

		public T OldItem
		{
			get;
			private set;
		}

		public int NewItemIndex
		{
			get;
			private set;
		}

		public T NewItem
		{
			get;
			private set;
		}
	}
}
