/*
 * Writes palette-indexed bitmaps and regions as 32-bit ARGB values into a raw pixel buffer reached
 * through a pointer. Every overload takes the buffer start and its stride in bytes, divides the
 * stride by 4 to get Int32 pixels per row, and writes one Int32 per pixel. The scaled overload
 * clips the source rectangle to the bitmap and looks up each pixel's index in the palette. It then
 * repeats each pixel `scaling` times across and down. Callers must supply a buffer large enough
 * for every pixel written, because no destination bounds are checked.
 */
using System;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite.Model
{
	public static class ImagingHelper
	{
		public static void Draw(IntPtr buffer, Int32 bufferStride, Vector2I location, Bitmap bitmap, ColorPalette palette, Rect2I sourceBounds, Boolean transparentBackground, Boolean overwrite)
		{
			// A scaling of 1 maps each bitmap pixel to exactly one buffer pixel.
			Draw(buffer, bufferStride, location, bitmap, palette, sourceBounds, transparentBackground, overwrite, 1);
		}		

		public unsafe static void Draw(IntPtr buffer, Int32 bufferStride, Vector2I location, Bitmap bitmap, ColorPalette palette, Rect2I sourceBounds, Boolean transparentBackground, Boolean overwrite, Int32 scaling)
		{
			if (bitmap == null)
				throw new ArgumentNullException("bitmap");

			if (palette == null)
				throw new ArgumentNullException("palette");

			// Clipping to the bitmap's own rectangle keeps GetPixel inside the bitmap, and a
			// rectangle with no overlap draws nothing.
			sourceBounds.Intersect(new Rect2I(bitmap.Size));

			if (sourceBounds.IsEmpty)
				return;

			var p = (Int32*)buffer.ToPointer();
			// Stride is in bytes and each pixel is one Int32, so a stride of 1024 gives 256 pixels
			// per row.
			var bufferWidth = bufferStride / 4;
			var locationX = location.X;
			var locationY = location.Y;
			var sourceX1 = sourceBounds.X1;
			var sourceY1 = sourceBounds.Y1;
			var sourceWidth = sourceBounds.SizeX;
			var sourceHeight = sourceBounds.SizeY;

			for (var y = 0; y < sourceHeight; y++)
			{
				var sourceY = sourceY1 + y;

				for (var repeatY = 0; repeatY < scaling; repeatY++)
				{
					for (var x = 0; x < sourceWidth; x++)
					{
						var sourceX = sourceX1 + x;
						var key = (Byte)bitmap.GetPixel(new Vector2I(sourceX, sourceY));
						// With transparentBackground set, the background index becomes 0, which is
						// a fully transparent ARGB value.
						var value = transparentBackground && key == palette.BackgroundColorIndex ? 0 : palette.GetColor(key).Argb;

						// When overwrite is false, any value of 0 leaves the existing buffer pixel
						// unchanged. This covers both the transparent background and any palette
						// color whose Argb is 0.
						if (!overwrite && value == 0) continue;

						for (var repeatX = 0; repeatX < scaling; repeatX++)
							*(p + (locationX + sourceX) * scaling + repeatX + ((locationY + sourceY) * scaling + repeatY) * bufferWidth) = value;
					}
				}
			}
		}

		public unsafe static void Draw(IntPtr buffer, Int32 bufferStride, Bitmap bitmap, ColorPalette palette, Region region)
		{
			if (bitmap == null)
				throw new ArgumentNullException("bitmap");

			if (palette == null)
				throw new ArgumentNullException("palette");

			if (region == null)
				throw new ArgumentNullException("region");

			var p = (Int32*)buffer.ToPointer();
			var bufferWidth = bufferStride / 4;

			var size = bitmap.Size;
			var width = size.X;
			var height = size.Y;

			for (var y = 0; y < height; y++)
				for (var x = 0; x < width; x++)
				{
					var v = new Vector2I(x, y);
					// Pixels outside the region are written as 0, so the whole bitmap-sized area
					// of the buffer is overwritten, not only the region.
					var color = region.Contains(v) ? palette.GetColor((Byte)bitmap.GetPixel(v)).Argb : 0;
					p[x + y * bufferWidth] = color;
				}
		}

		public unsafe static void Draw(IntPtr buffer, Int32 bufferStride, Region region, Rgba32Color color)
		{
			if (region == null)
				throw new ArgumentNullException("region");

			var p = (Int32*)buffer.ToPointer();
			var bufferWidth = bufferStride / 4;

			// The fill covers the region's size measured from the buffer origin, with Contains
			// tested at coordinates starting at 0,0.
			var size = region.Size;
			var width = size.X;
			var height = size.Y;

			for (var y = 0; y < height; y++)
				for (var x = 0; x < width; x++)
				{
					var v = new Vector2I(x, y);
					var newColor = region.Contains(v) ? color.Argb : 0;
					p[x + y * bufferWidth] = newColor;
				}
		}
	}
}
