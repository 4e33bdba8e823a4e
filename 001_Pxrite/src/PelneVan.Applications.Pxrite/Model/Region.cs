using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using PelneVan.Core;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite.Model
{
	/// <summary>
	/// Represents the selected region.
	/// </summary>
	public class Region
	{
		private readonly Subject<NotifyArgs> sizeChanged;
		private readonly Subject<NotifyArgs> selectionChanged;
		private Vector2I size;
		private BitArray pixels;

		/// <summary>
		/// Initializes the current instance.
		/// </summary>
		/// <param name="size"></param>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="size"/> isn't valid.</exception>
		public Region(Vector2I size) : this()
		{
			if (!Bitmap.IsValidSize(size))
			{
				throw new ArgumentOutOfRangeException("size");
			}

			this.size = size;
			// Bits are stored row by row: point (x, y) lives at index y * width + x, so in a 4 by
			// 3 region (1, 2) is bit 9.
			pixels = new BitArray(size.Y * size.X);
		}

		private Region()
		{
			sizeChanged = new Subject<NotifyArgs>();
			selectionChanged = new Subject<NotifyArgs>();
		}

		/// <summary>
		/// The copy gets its own bits and subjects, so neither region's edits or subscribers reach
		/// the other.
		/// </summary>
		private Region(Region source) : this()
		{
			// shares nothing

			size = source.size;
			pixels = new BitArray(source.pixels);
		}

		/// <summary>
		/// Gets and sets the size of the region.
		/// </summary>
		public Vector2I Size
		{
			get { return size; }
			set
			{
				if (!Bitmap.IsValidSize(value))
				{
					throw new ArgumentOutOfRangeException("value");
				}
				// Setting the same size keeps the bits and raises no notification.
				if (value == size)
				{
					return;
				}

				// Resizing keeps the overlap at the top-left corner; bits past the new size are
				// dropped and new area starts unselected. Draw reads the old size and bits, so
				// they are replaced only afterwards.
				var newPixels = new BitArray(value.Y * value.X);
				Draw(newPixels, value, Vector2I.Zero, pixels, size);
				size = value;
				pixels = newPixels;
				sizeChanged.Notify(this, NotifyArgs.Empty);
				selectionChanged.Notify(this, NotifyArgs.Empty);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the region has the selection.
		/// </summary>
		public bool HasSelection
		{
			get { return pixels.OfType<bool>().Any(p => p); }
		}

		/// <summary>
		/// Gets a value indicating whether the region has all the selected.
		/// </summary>
		public bool SelectedAll
		{
			get { return pixels.OfType<bool>().All(p => p); }
		}

		/// <summary>
		/// Gets the bounds of the selection.
		/// </summary>
		public Rect2I SelectionBounds
		{
			get
			{
				if (HasSelection)
				{
					// Starting the minimum at size and the maximum at zero lets the first point
					// set both; point + 1 makes the far edge exclusive, so points (2, 1) and (4,
					// 3) give bounds (2, 1) to (5, 4).
					var topLeft = size;
					var bottomRight = Vector2I.Zero;

					foreach (var item in SelectionPoints)
					{
						topLeft = Vector2I.Min(topLeft, item);
						bottomRight = Vector2I.Max(bottomRight, item + 1);
					}

					return Rect2I.FromVertices(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
				}
				else
				{
					return Rect2I.Zero;
				}
			}
		}

		/// <summary>
		/// Gets the selection points.
		/// </summary>
		public IEnumerable<Vector2I> SelectionPoints
		{
			get
			{
				var stride = size.X;

				for (var i = 0; i < pixels.Length; i++)
				{
					if (pixels[i])
					{
						yield return new Vector2I(i % stride, i / stride);
					}
				}
			}
		}

		/// <summary>
		/// Gets a notification method invokes when the size changes.
		/// </summary>
		public Subject<NotifyArgs> SizeChanged
		{
			get { return sizeChanged; }
		}

		/// <summary>
		/// Gets a notification method invokes when the selection changes.
		/// </summary>
		public Subject<NotifyArgs> SelectionChanged
		{
			get { return selectionChanged; }
		}

		/// <summary>
		/// Gets a value indicating whether the specified point is selected.
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public bool Contains(Vector2I point)
		{
			int index;
			// Points outside the region count as unselected rather than throwing.
			return Bitmap.GetPixelIndex(size, point, out index) ? pixels[index] : false;
		}

		/// <summary>
		/// Copies the region.
		/// </summary>
		/// <returns></returns>
		public Region Copy()
		{
			return new Region(this);
		}

		/// <summary>
		/// Deselects all.
		/// </summary>
		/// <returns></returns>
		public bool Clear()
		{
			// Returns false and raises nothing when there is no selection to clear.
			if (HasSelection)
			{
				pixels.SetAll(false);
				selectionChanged.Notify(this, NotifyArgs.Empty);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Selects all.
		/// </summary>
		/// <returns></returns>
		public bool SelectAll()
		{
			if (!SelectedAll)
			{
				pixels.SetAll(true);
				selectionChanged.Notify(this, NotifyArgs.Empty);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Inverts the selection.
		/// </summary>
		public void Invert()
		{
			pixels.Not();
			selectionChanged.Notify(this, NotifyArgs.Empty);
		}

		/// <summary>
		/// Ands the specified region.
		/// </summary>
		/// <param name="region"></param>
		public void And(Region region)
		{
			// Both regions must have the same size, because the bits are combined index by index.
			AssertSameSizeRegion(region);

			pixels.And(region.pixels);
			selectionChanged.Notify(this, NotifyArgs.Empty);
		}

		/// <summary>
		/// Adds the specified point.
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public bool Add(Vector2I point)
		{
			return Set(point, true);
		}

		/// <summary>
		/// Adds the specified region.
		/// </summary>
		/// <param name="bounds"></param>
		/// <returns></returns>
		public bool Add(Rect2I bounds)
		{
			return Set(bounds, true);
		}

		/// <summary>
		/// Adds the specified region.
		/// </summary>
		/// <param name="region"></param>
		/// <returns></returns>
		public bool Add(Region region)
		{
			return Set(region, true);
		}

		/// <summary>
		/// Removes the specified point.
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public bool Remove(Vector2I point)
		{
			return Set(point, false);
		}

		/// <summary>
		/// Removes the specified region.
		/// </summary>
		/// <param name="bounds"></param>
		/// <returns></returns>
		public bool Remove(Rect2I bounds)
		{
			return Set(bounds, false);
		}

		/// <summary>
		/// Removes the specified region.
		/// </summary>
		/// <param name="region"></param>
		/// <returns></returns>
		public bool Remove(Region region)
		{
			return Set(region, false);
		}

		/// <summary>
		/// Draws the specified region.
		/// </summary>
		/// <param name="region"></param>
		public void Draw(Region region)
		{
			Draw(Vector2I.Zero, region);
		}

		/// <summary>
		/// Draws the specified region.
		/// </summary>
		/// <param name="location"></param>
		/// <param name="region"></param>
		/// <exception cref="System.ArgumentNullException"><paramref name="region"/> is null.</exception>
		public void Draw(Vector2I location, Region region)
		{
			if (region == null)
			{
				throw new ArgumentNullException("region");
			}

			// Source bits overwrite target bits over the overlapping area, unselected ones
			// included, and the notification is raised even if nothing changed.
			Draw(pixels, size, location, region.pixels, region.size);
			selectionChanged.Notify(this, NotifyArgs.Empty);
		}

		/// <summary>
		/// Flips the region.
		/// </summary>
		/// <param name="mode"></param>
		public void Flip(FlipMode mode)
		{
			BitmapHelper.GetPixel<bool> getPixel = i => pixels[i];
			BitmapHelper.SetPixel<bool> setPixel = (i, v) => pixels[i] = v;

			BitmapHelper.Flip(size.X, size.Y, getPixel, setPixel, mode);
			selectionChanged.Notify(this, NotifyArgs.Empty);
		}

		/// <summary>
		/// Rotates the region.
		/// </summary>
		/// <param name="mode"></param>
		public void Rotate(ImageRotateMode mode)
		{
			// Rotated bits go to a fresh array so no source bit is overwritten before it is read;
			// width and height swap afterwards.
			var newPixels = new BitArray(pixels.Length);
			BitmapHelper.GetPixel<bool> getPixel = i => pixels[i];
			BitmapHelper.SetPixel<bool> setPixel = (i, v) => newPixels[i] = v;

			BitmapHelper.Rotate(size.X, size.Y, getPixel, setPixel, mode);
			size = new Vector2I(size.Y, size.X);
			pixels = newPixels;
			sizeChanged.Notify(this, NotifyArgs.Empty);
			selectionChanged.Notify(this, NotifyArgs.Empty);
		}

		#region Helpers

		private static void Draw(BitArray target, Vector2I targetSize, Vector2I location, BitArray source, Vector2I sourceSize)
		{
			// Only the area inside both sizes is walked; points pushed past the target by location
			// fail the index check and are skipped.
			var xmax = Math.Min(targetSize.X, sourceSize.X);
			var ymax = Math.Min(targetSize.Y, sourceSize.Y);

			for (var y = 0; y < ymax; y++)
			{
				for (var x = 0; x < xmax; x++)
				{
					var point = new Vector2I(x, y);
					var targetPoint = location + point;
					int targetIndex, sourceIndex;

					if (Bitmap.GetPixelIndex(targetSize, targetPoint, out targetIndex) && Bitmap.GetPixelIndex(sourceSize, point, out sourceIndex))
					{
						target[targetIndex] = source[sourceIndex];
					}
				}
			}
		}

		private void AssertSameSizeRegion(Region region)
		{
			if (region == null)
			{
				throw new ArgumentNullException("region");
			}
			if (region.size != size)
			{
				throw new ArgumentException("Invalid size.", "region");
			}
		}

		private bool Set(Vector2I point, bool value)
		{
			if (SetWithoutEvent(point, value))
			{
				selectionChanged.Notify(this, NotifyArgs.Empty);
				return true;
			}
			else
			{
				return false;
			}
		}

		private bool Set(Rect2I bounds, bool value)
		{
			// Clipping to the region means out-of-range parts of bounds are ignored; a rectangle
			// entirely outside returns false without notifying.
			bounds.Intersect(new Rect2I(size));

			if (bounds.IsEmpty)
			{
				return false;
			}

			// Bits are set silently and one notification covers the whole batch, raised only if
			// some bit changed.
			var result = false;
			var x2 = bounds.X2;
			var y2 = bounds.Y2;

			for (var y = bounds.Y1; y < y2; y++)
			{
				for (var x = bounds.X1; x < x2; x++)
				{
					if (SetWithoutEvent(new Vector2I(x, y), value))
					{
						result = true;
					}
				}
			}

			if (result)
			{
				selectionChanged.Notify(this, NotifyArgs.Empty);
			}

			return result;
		}

		/// <summary>
		/// Unlike And, the regions may differ in size: points are taken at the same coordinates and
		/// those beyond this region are ignored.
		/// </summary>
		private bool Set(Region region, bool value)
		{
			if (region == null)
			{
				throw new ArgumentNullException("region");
			}

			var result = false;

			foreach (var point in region.SelectionPoints)
			{
				if (SetWithoutEvent(point, value))
				{
					result = true;
				}
			}

			if (result)
			{
				selectionChanged.Notify(this, NotifyArgs.Empty);
			}

			return result;
		}

		private bool SetWithoutEvent(Vector2I point, bool value)
		{
			int index;
			// Reports true only when the bit actually changes, which decides whether callers
			// notify.
			if (Bitmap.GetPixelIndex(size, point, out index) && value != pixels[index])
			{
				pixels[index] = value;
				return true;
			}
			else
			{
				return false;
			}
		}

		#endregion
	}
}
