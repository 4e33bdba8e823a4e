/*
 * Groups subscriptions so they can be undone together: Attach subscribes weakly and records a
 * detach step, and DetachAll runs those steps once and forgets them.
 */
using System;
using System.Collections.Generic;

namespace PelneVan.Core
{
	public class Observer
	{
		private List<Action> detachActions;

		public void Attach<TArgs>(Subject<TArgs> subject, NotifyHandler<TArgs> handler)
		{
			if (subject == null)
			{
				throw new ArgumentNullException("subject");
			}
			if (handler == null)
			{
				throw new ArgumentNullException("handler");
			}

			if (detachActions == null)
			{
				detachActions = new List<Action>();
			}

			// This closure holds the handler, which keeps it alive until DetachAll runs or the
			// Observer itself is collected, despite the weak subscription.
			detachActions.Add(() =>
			{
				subject.Detach(handler);
			});

			subject.AttachWeakHandler(handler);
		}

		public void DetachAll()
		{
			if (detachActions == null)
			{
				return;
			}
			foreach (var action in detachActions)
			{
				action();
			}
			detachActions = null;
		}
	}
}
