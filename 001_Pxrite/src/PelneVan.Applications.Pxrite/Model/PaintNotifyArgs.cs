/*
 * Event data carrying the bounds of a bitmap area reported dirty by a paint.
 */
using System;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite.Model
{
	public class PaintNotifyArgs : EventArgs
	{
		public PaintNotifyArgs(Rect2I dirtyBounds)
		{
			DirtyBounds = dirtyBounds;
		}
	
		public Rect2I DirtyBounds { get; private set; }
	}
}
