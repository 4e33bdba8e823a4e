/*
 * Wraps the framework Collection<T> so that each insert, remove, replace and clear publishes a
 * CollectionChangedNotifyArgs through CollectionChanged. Handlers see the collection already
 * updated, while removed or replaced items are read beforehand.
 */
using System.Linq;
using PelneVan.Core;

namespace PelneVan.Collections
{
	public class ObservableCollection<T> : System.Collections.ObjectModel.Collection<T>
	{
		public ObservableCollection()
		{
			CollectionChanged = new Subject<CollectionChangedNotifyArgs<T>>();
		}

		public Subject<CollectionChangedNotifyArgs<T>> CollectionChanged
		{
			get;
			private set;
		}

		protected override void ClearItems()
		{
			// Copied first because Items is the live list, which is empty once cleared.
			var clearedItems = Items.ToArray();
			base.ClearItems();
			CollectionChanged.Notify(this, new CollectionChangedNotifyArgs<T>(clearedItems));
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			// -1 and default(T) mark the unused old side of an add, and removal does the same on
			// the new side.
			CollectionChanged.Notify(this, new CollectionChangedNotifyArgs<T>(CollectionChangedAction.Add, -1, default(T), index, item));
		}

		protected override void RemoveItem(int index)
		{
			var oldItem = this[index];
			base.RemoveItem(index);
			CollectionChanged.Notify(this, new CollectionChangedNotifyArgs<T>(CollectionChangedAction.Remove, index, oldItem, -1, default(T)));
		}

		protected override void SetItem(int index, T item)
		{
			var oldItem = this[index];
			base.SetItem(index, item);
			CollectionChanged.Notify(this, new CollectionChangedNotifyArgs<T>(CollectionChangedAction.Replace, index, oldItem, index, item));
		}
	}
}
