/*
 * Event source that holds handlers only through weak references, so subscribing does not keep a
 * handler delegate alive. Notify calls the live handlers in attach order, then drops collected
 * ones; the list is null whenever it is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelneVan.Core
{
	public class Subject<TArgs> : ISubject<TArgs>
	{
		private List<WeakReference> handlers;

		public int HandlerCount
		{
			get
			{
				if (handlers == null)
				{
					return 0;
				}
				return handlers.Count;
			}
		}

		public void AttachWeakHandler(NotifyHandler<TArgs> handler)
		{
			if (handler == null)
			{
				throw new ArgumentNullException("handler");
			}

			if (handlers == null)
			{
				handlers = new List<WeakReference>();
			}

			handlers.Add(new WeakReference(handler));
		}

		public void Detach(NotifyHandler<TArgs> handler)
		{
			if (handler == null)
			{
				return;
			}
			if (handlers == null)
			{
				return;
			}

			// Delegate equality matches every entry with the same target and method, so all
			// duplicates are removed.
			handlers.RemoveAll(item => (item.Target as NotifyHandler<TArgs>) == handler);
			if (handlers.Count == 0)
			{
				handlers = null;
			}
		}

		public void Notify(object sender, TArgs args)
		{
			if (handlers == null || handlers.Count == 0)
			{
				return;
			}

			var liveHandlers = from item in handlers
						   where item.IsAlive
						   select item;
			// ToArray copies first, so a handler that attaches or detaches during Notify does not
			// break the loop.
			foreach (var reference in liveHandlers.ToArray())
			{
				var handler = reference.Target as NotifyHandler<TArgs>;
				if (handler != null)
				{
					handler(sender, args);
				}
			}
			handlers = liveHandlers.ToList();
			if (handlers.Count == 0)
			{
				handlers = null;
			}
		}
	}
}
