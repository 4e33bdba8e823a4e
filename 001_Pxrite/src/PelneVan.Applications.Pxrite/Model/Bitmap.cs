/*
 * Stores an indexed-colour image as one byte per pixel in row-major order and reports changes
 * through two subjects: SizeChanged after a resize or rotation, and Paint with the rectangle that
 * was modified. Mutating methods bracket their work in BeginPaint and ClosePaint, which share a
 * nesting counter and a dirty rectangle held in paintingPoint1 and paintingPoint2. Nested calls,
 * such as Resize drawing and then pasting, therefore accumulate into one rectangle. Point lookups
 * go through GetPixelIndex, which rejects out-of-range points instead of throwing.
 */
using System;
using System.Linq;
using PelneVan.Core;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite.Model {
public class Bitmap {
	/// <summary>
	/// Throws for any dimension outside 1 to 4096; the pixel array starts zero-filled, as new byte
	/// arrays do.
	/// </summary>
	public Bitmap(Vector2I size) {
		if (!IsValidSize(size)) {
			throw new ArgumentOutOfRangeException("size");
		}
		this.size = size;
		paintingCounter = new Counter();
		pixels = new byte[size.Y * size.X];
		sizeChanged = new Subject<NotifyArgs>();
		paint = new Subject<PaintNotifyArgs>();
	}

	public Vector2I Size {
		get { return size; }
	}

	public int DataLength {
		get { return pixels.Length; }
	}

	public Subject<NotifyArgs> SizeChanged {
		get { return sizeChanged; }
	}

	public Subject<PaintNotifyArgs> Paint {
		get { return paint; }
	}

	/// <summary>
	/// Maps a point to its row-major offset, e.g. point (2,1) in a 4x3 bitmap gives 2 + 1*4 = 6; it
	/// returns false with index 0 when the size is not positive or the point lies outside.
	/// </summary>
	public static bool GetPixelIndex(Vector2I size, Vector2I point, out int index) {
		if (size.X > 0 && size.Y > 0 && 0 <= point.X && point.X < size.X && 0 <= point.Y && point.Y < size.Y) {
			index = point.X + point.Y * size.X;
			return true;
		}
		index = 0;
		return false;
	}

	public static bool IsValidSize(Vector2I value) {
		return IsValidSizeValue(value.X) && IsValidSizeValue(value.Y);
	}

	/// <summary>
	/// Upscales by an integer factor through pixel replication, so each source pixel becomes a
	/// scaling x scaling block. For a 2x3 source and scaling 2 the result is 4x6, and source pixel
	/// (1,0) fills new X 2 to 3 on rows 0 to 1. The scaled size must still pass IsValidSize, so the
	/// Bitmap constructor throws when a dimension would exceed 4096.
	/// </summary>
	public static Bitmap Resize(Bitmap source, int scaling) {
		if (source == null) {
			throw new ArgumentNullException("source");
		}
		if (scaling <= 0) {
			throw new ArgumentOutOfRangeException("scaling");
		}
		var oldSize = source.Size;
		var newSize = oldSize * scaling;
		var newBitmap = new Bitmap(newSize);
		var oldPixels = source.pixels;
		var newPixels = newBitmap.pixels;
		var oldWidth = oldSize.X;
		var newWidth = newSize.X;
		var height = oldSize.Y;
		for (var y = 0; y < height; y++) {
			for (var p = 0; p < scaling; p++) {
				for (var x = 0; x < oldWidth; x++) {
					var pixel = oldPixels[x + y * oldWidth];
					for (var q = 0; q < scaling; q++) {
						newPixels[x * scaling + q + (y * scaling + p) * newWidth] = pixel;
					}
				}
			}
		}
		return newBitmap;
	}

	public bool Contains(byte value) {
		return pixels.Contains(value);
	}

	public int GetPixel(Vector2I point) {
		int index;
		if (GetPixelIndex(size, point, out index)) {
			return pixels[index];
		}
		// -1 marks a point outside the bitmap, a value no stored byte can have.
		return -1;
	}

	public byte[] CopyPixels() {
		return pixels.ToArray();
	}

	public Bitmap Copy(Rect2I bounds) {
		// Clips the request to the bitmap; a rectangle with no overlap returns null rather than an
		// empty bitmap.
		bounds.Intersect(new Rect2I(size));
		if (bounds.IsEmpty) {
			return null;
		}
		var result = new Bitmap(bounds.Size);
		result.Paste(Vector2I.Zero, this, bounds);
		return result;
	}

	/// <summary>
	/// Returns a bitmap the size of the region's bounding rectangle, prefilled with background.
	/// Only source pixels inside both the region and this bitmap are copied, so holes in the region
	/// stay background.
	/// </summary>
	public Bitmap Crop(Region region, byte background) {
		if (region == null) {
			throw new ArgumentNullException("region");
		}
		var r = region.SelectionBounds;
		if (r.IsEmpty) {
			return null;
		}
		var result = new Bitmap(r.Size);
		result.Clear(background);
		var w = r.SizeX;
		var h = r.SizeY;
		var leftTop = r.Location;
		for (var y = 0; y < h; y++) {
			for (var x = 0; x < w; x++) {
				var offset = new Vector2I(x, y);
				var sourcePosition = leftTop + offset;
				int destIndex;
				int sourceIndex;
				if (GetPixelIndex(result.size, offset, out destIndex) && GetPixelIndex(size, sourcePosition, out sourceIndex) && region.Contains(sourcePosition)) {
					result.pixels[destIndex] = this.pixels[sourceIndex];
				}
			}
		}
		return result;
	}

	public void CountColors(ColorCounter counter) {
		if (counter == null) {
			throw new ArgumentNullException("counter");
		}
		counter.Increment(pixels);
	}

	/// <summary>
	/// Resets the dirty rectangle to an inverted state (minimum at int.MaxValue, maximum at zero)
	/// only when painting is not already in progress, so later Min/Max updates grow it from
	/// nothing.
	/// </summary>
	public void BeginPaint() {
		if (!paintingCounter.IsUp) {
			paintingPoint1 = new Vector2I(int.MaxValue, int.MaxValue);
			paintingPoint2 = Vector2I.Zero;
		}
		paintingCounter.Up();
	}

	/// <summary>
	/// Raises Paint when paintingCounter.Down returns true and the far corner is positive in both
	/// axes; the rectangle is clipped to the bitmap first, so marks outside it are not reported.
	/// </summary>
	public void ClosePaint() {
		if (paintingCounter.Down()) {
			var x = paintingPoint2.X;
			var y = paintingPoint2.Y;
			if (x > 0 && y > 0) {
				var bounds = Rect2I.FromVertices(paintingPoint1.X, paintingPoint1.Y, x, y);
				bounds.Intersect(new Rect2I(size));
				if (!bounds.IsEmpty) {
					paint.Notify(this, new PaintNotifyArgs(bounds));
				}
			}
		}
	}

	public void Resize(Vector2I newSize, byte newPixel) {
		if (!IsValidSize(newSize)) {
			throw new ArgumentOutOfRangeException("newSize");
		}
		if (newSize == this.size) {
			return;
		}
		var oldSize = this.size;
		// Snapshots the old pixels before the array is replaced, because the paste below needs
		// them.
		var oldBitmap = Copy(new Rect2I(oldSize));
		this.size = newSize;
		this.pixels = new byte[newSize.Y * newSize.X];
		this.BeginPaint();
		try {
			// Fills the whole new area with newPixel only when a dimension grows; the old content
			// is then pasted at the top-left, so only the added strip keeps newPixel. A pure
			// shrink just crops.
			if (newSize.X > oldSize.X || newSize.Y > oldSize.Y) {
				this.Draw(new Rect2I(newSize), newPixel);
			}
			this.Paste(Vector2I.Zero, oldBitmap, new Rect2I(oldSize));
			this.paintingPoint1 = Vector2I.Zero;
			this.paintingPoint2 = Vector2I.Max(this.paintingPoint2, newSize);
		}
		finally {
			// SizeChanged fires before ClosePaint, so listeners see the new size before the Paint
			// notification.
			this.sizeChanged.Notify(this, NotifyArgs.Empty);
			this.ClosePaint();
		}
	}

	public void Clear(byte value) {
		this.BeginPaint();
		try {
			var length = this.pixels.Length;
			var pixels = this.pixels;
			for (var i = 0; i < length; i++) {
				pixels[i] = value;
			}
			// Whole-bitmap operations mark from the origin to the full size.
			this.paintingPoint1 = Vector2I.Zero;
			this.paintingPoint2 = Vector2I.Max(this.paintingPoint2, this.size);
		}
		finally {
			this.ClosePaint();
		}
	}

	public void Draw(Rect2I bounds, byte value) {
		// Clips the rectangle first, so nothing outside the bitmap is written; an empty overlap
		// returns without opening a paint bracket.
		bounds.Intersect(new Rect2I(size));
		if (bounds.IsEmpty) {
			return;
		}
		this.BeginPaint();
		try {
			var position = bounds.Location;
			var w = bounds.SizeX;
			var h = bounds.SizeY;
			for (var y = 0; y < h; y++) {
				for (var x = 0; x < w; x++) {
					int index;
					if (GetPixelIndex(size, position + new Vector2I(x, y), out index)) {
						this.pixels[index] = value;
					}
				}
			}
			this.paintingPoint1 = Vector2I.Min(this.paintingPoint1, bounds.Location);
			this.paintingPoint2 = Vector2I.Max(this.paintingPoint2, bounds.BottomRight);
		}
		finally {
			this.ClosePaint();
		}
	}

	/// <summary>
	/// Writes only those selection points of the region that fall inside the bitmap, but marks the
	/// region's whole bounding rectangle as dirty.
	/// </summary>
	public void Draw(Region region, byte value) {
		if (region == null) {
			throw new ArgumentNullException("region");
		}
		var bounds = region.SelectionBounds;
		if (bounds.IsEmpty) {
			return;
		}
		this.BeginPaint();
		try {
			foreach (var position in region.SelectionPoints) {
				int index;
				if (GetPixelIndex(size, position, out index)) {
					this.pixels[index] = value;
				}
			}
			paintingPoint1 = Vector2I.Min(paintingPoint1, bounds.Location);
			paintingPoint2 = Vector2I.Max(paintingPoint2, bounds.BottomRight);
		}
		finally {
			this.ClosePaint();
		}
	}

	public void Paste(Vector2I location, Bitmap source, Rect2I sourceBounds) {
		if (source == null) {
			throw new ArgumentNullException("source");
		}
		this.Paste(location, source, sourceBounds, (p, i) => (true));
	}

	/// <summary>
	/// Treats backgroundColorIndex as transparent: source pixels equal to it leave the destination
	/// unchanged.
	/// </summary>
	public void Paste(Vector2I location, Bitmap source, Rect2I sourceBounds, byte backgroundColorIndex) {
		if (source == null) {
			throw new ArgumentNullException("source");
		}
		this.Paste(location, source, sourceBounds, (p, i) => (source.pixels[i] != backgroundColorIndex));
	}

	public void Paste(Vector2I location, Bitmap source, Region sourceRegion) {
		if (source == null) {
			throw new ArgumentNullException("source");
		}
		if (sourceRegion == null) {
			throw new ArgumentNullException("sourceRegion");
		}
		var sourceBounds = sourceRegion.SelectionBounds;
		if (sourceBounds.IsEmpty) {
			return;
		}
		// Copies only source points inside the region, placed relative to the region's bounding
		// rectangle.
		this.Paste(location, source, sourceBounds, (p, i) => (sourceRegion.Contains(p)));
	}

	/// <summary>
	/// Replaces all pixels from a row-major array whose length must equal DataLength exactly.
	/// </summary>
	public void Fill(byte[] value) {
		if (value == null) {
			throw new ArgumentNullException("value");
		}
		if (value.Length != pixels.Length) {
			throw new ArgumentException("Invalid array length.", "value");
		}
		this.BeginPaint();
		try {
			Buffer.BlockCopy(value, 0, pixels, 0, value.Length);
			paintingPoint1 = Vector2I.Zero;
			paintingPoint2 = Vector2I.Max(paintingPoint2, size);
		}
		finally {
			this.ClosePaint();
		}
	}

	public void Fill(Bitmap source) {
		if (source == null) {
			throw new ArgumentNullException("source");
		}
		// Requires an identical size, so the byte-for-byte block copy lines up row for row.
		if (source.size != this.size) {
			throw new ArgumentException("Invalid size.", "source");
		}
		this.BeginPaint();
		try {
			Buffer.BlockCopy(source.pixels, 0, pixels, 0, source.pixels.Length);
			paintingPoint1 = Vector2I.Zero;
			paintingPoint2 = Vector2I.Max(paintingPoint2, size);
		}
		finally {
			this.ClosePaint();
		}
	}

	public void Flip(FlipMode mode) {
		BitmapHelper.GetPixel<byte> getPixel = null;
		BitmapHelper.SetPixel<byte> setPixel = null;
		this.BeginPaint();
		try {
			getPixel = ((i) => (this.pixels[i]));
			setPixel = ((i, v) => (this.pixels[i] = v));
			// Flips in place through delegates over the current array, so the size stays the same.
			BitmapHelper.Flip(this.size.X, this.size.Y, getPixel, setPixel, mode);
			paintingPoint1 = Vector2I.Zero;
			paintingPoint2 = this.size;
		}
		finally {
			this.ClosePaint();
		}
	}

	public void Rotate(ImageRotateMode mode) {
		BitmapHelper.GetPixel<byte> getPixel = null;
		BitmapHelper.SetPixel<byte> setPixel;
		// Only the two quarter-turn modes are handled; any other mode leaves the bitmap untouched
		// and raises no notifications.
		switch (mode) {
		case ImageRotateMode.Clockwise:
		case ImageRotateMode.Counterclockwise:
			this.BeginPaint();
			try {
				// Rotation writes into a fresh array because the turned layout is not built in
				// place; width and height are swapped afterwards, e.g. 4x2 becomes 2x4.
				var newPixels = new byte[pixels.Length];
				getPixel = ((i) => (pixels[i]));
				setPixel = ((i, v) => (newPixels[i] = v));
				BitmapHelper.Rotate(size.X, size.Y, getPixel, setPixel, mode);
				this.size = new Vector2I(size.Y, size.X);
				this.pixels = newPixels;
				paintingPoint1 = Vector2I.Zero;
				paintingPoint2 = size;
			}
			finally {
				this.sizeChanged.Notify(this, NotifyArgs.Empty);
				this.ClosePaint();
			}
			break;
		}
	}

	private static bool IsValidSizeValue(int value) {
		const int MinimumSizeValue = 1;
		const int MaximumSizeValue = 4096;
		return (MinimumSizeValue <= value && value <= MaximumSizeValue);
	}

	/// <summary>
	/// Shared copy loop: each offset within sourceBounds maps to location + offset in this bitmap.
	/// A pixel is copied only when both positions are in range and the filter accepts the source
	/// position and index. The dirty rectangle spans location to location + sourceBounds.Size even
	/// where clipping skipped pixels.
	/// </summary>
	private void Paste(Vector2I location, Bitmap source, Rect2I sourceBounds, Func<Vector2I, int, bool> sourceFilter) {
		this.BeginPaint();
		try {
			var leftTop = sourceBounds.Location;
			var w = sourceBounds.SizeX;
			var h = sourceBounds.SizeY;
			for (var y = 0; y < h; y++) {
				for (var x = 0; x < w; x++) {
					var offset = new Vector2I(x, y);
					var sourcePosition = leftTop + offset;
					int destIndex;
					int sourceIndex;
					if (GetPixelIndex(size, location + offset, out destIndex) && GetPixelIndex(source.size, leftTop + offset, out sourceIndex) && sourceFilter(sourcePosition, sourceIndex)) {
						this.pixels[destIndex] = source.pixels[sourceIndex];
					}
				}
				paintingPoint1 = Vector2I.Min(paintingPoint1, location);
				paintingPoint2 = Vector2I.Max(paintingPoint2, location + sourceBounds.Size);
			}
		}
		finally {
			this.ClosePaint();
		}
	}

	private readonly Counter paintingCounter;
	private readonly Subject<NotifyArgs> sizeChanged;
	private readonly Subject<PaintNotifyArgs> paint;
	/// <summary>
	/// size and pixels are replaced together in Resize and Rotate, keeping pixels.Length equal to
	/// size.X * size.Y.
	/// </summary>
	private Vector2I size;
	private byte[] pixels;
	/// <summary>
	/// Corners of the dirty rectangle collected between BeginPaint and ClosePaint.
	/// </summary>
	private Vector2I paintingPoint1;
	private Vector2I paintingPoint2;
}
}
