/*
 * Thread-safe nesting count behind a private lock: Up raises it, Down lowers it but never below
 * zero, and IsUp reports whether any Up is outstanding. Up(Action) brackets a call so the count
 * drops back even when the action throws.
 */
using System;
using System.Threading;

namespace PelneVan.Core
{
	public class Counter
	{
		private readonly object countSyncObject = new object();

		private int count;

		public bool IsUp
		{
			get
			{
				// lockTaken lets finally release only a lock that was really acquired; every
				// member uses this pattern.
				bool lockTaken = false;
				try
				{
					Monitor.Enter(countSyncObject, ref lockTaken);
					return count > 0;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(countSyncObject);
					}
				}
			}
		}

		public int Count
		{
			get
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(countSyncObject, ref lockTaken);
					return count;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(countSyncObject);
					}
				}
			}
		}

		public void Up()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(countSyncObject, ref lockTaken);
				count++;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(countSyncObject);
				}
			}
		}

		public void Up(Action action)
		{
			if (action == null)
			{
				throw new ArgumentNullException(nameof(action));
			}

			Up();

			try
			{
				action();
			}
			finally
			{
				Down();
			}
		}

		public bool Down()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(countSyncObject, ref lockTaken);
				// True only on the step that reaches zero: after one Up, two Downs return true and
				// then false, and the second leaves the count at 0.
				if (count > 0)
				{
					count--;
					return count == 0;
				}
				return false;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(countSyncObject);
				}
			}
		}

		public void Reset()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(countSyncObject, ref lockTaken);
				count = 0;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(countSyncObject);
				}
			}
		}
	}
}
