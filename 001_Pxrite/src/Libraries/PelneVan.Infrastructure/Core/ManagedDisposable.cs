/*
 * Base for disposable types: Dispose runs DisposeManagedResources at most once, then marks the
 * object disposed for AssertNotDisposed to check.
 */
using System;

namespace PelneVan.Core
{
	public abstract class ManagedDisposable : IDisposable
	{
		protected ManagedDisposable()
		{
		}

		protected bool IsDisposed
		{
			get;
			private set;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (IsDisposed)
			{
				return;
			}

			// Called with false, managed cleanup is skipped, yet the object still counts as
			// disposed.
			if (disposing)
			{
				DisposeManagedResources();
			}

			IsDisposed = true;
		}

		protected void AssertNotDisposed()
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
		}

		protected abstract void DisposeManagedResources();
	}
}
