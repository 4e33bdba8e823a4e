/*
 * Mirrors a PelneVan.Collections.ObservableCollection of models into a framework
 * ObservableCollection of views. Attach replays each change on the target at the same index,
 * converting added and replaced items, so both collections must start with matching length and
 * order. Reset rebuilds the target from any sequence.
 */
using System;
using System.Collections.Generic;
using PelneVan.Collections;

namespace PelneVan.Core
{
	public static class ObservableCollectionHelper
	{
		public static void Attach<TModel, TView>(this Observer observer, PelneVan.Collections.ObservableCollection<TModel> source, System.Collections.ObjectModel.ObservableCollection<TView> target, Converter<TModel, TView> converter) where TModel : class where TView : class
		{
			// A null observer makes Attach a no-op, as a null target does for Reset; the other
			// arguments are required.
			if (observer == null)
			{
				return;
			}
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			if (converter == null)
			{
				throw new ArgumentNullException("converter");
			}

			observer.Attach(source.CollectionChanged, (sender, args) =>
			{
				switch (args.Action)
				{
					case CollectionChangedAction.Clear:
						target.Clear();
						break;

					case CollectionChangedAction.Add:
						target.Insert(args.NewItemIndex, converter(args.NewItem));
						break;

					case CollectionChangedAction.Remove:
						// Removal needs only the index, so the old model item is never converted.
						target.RemoveAt(args.OldItemIndex);
						break;

					case CollectionChangedAction.Replace:
						target[args.NewItemIndex] = converter(args.NewItem);
						break;
				}
			});
		}

		public static void Reset<TModel, TView>(this System.Collections.ObjectModel.ObservableCollection<TView> target, IEnumerable<TModel> source, Converter<TModel, TView> converter)
		{
			if (target == null)
			{
				return;
			}
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			if (converter == null)
			{
				throw new ArgumentNullException("converter");
			}

			target.Clear();
			foreach (var item in source)
			{
				target.Add(converter(item));
			}
		}
	}
}
