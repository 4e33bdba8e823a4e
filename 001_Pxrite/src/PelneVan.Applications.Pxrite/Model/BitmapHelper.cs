using System;

namespace PelneVan.Applications.Pxrite.Model {
/// <summary>
/// Provides algorithms to manipulate bitmap data.
/// </summary>
public static class BitmapHelper {
	/// <summary>
	/// Represents a method that gets the pixel at the specified index.
	/// </summary>
	/// <param name="index">The zero-based index of the pixel.</param>
	/// <returns>The pixel at the specified index.</returns>
	public delegate TPixel GetPixel<TPixel>(int index) where TPixel : struct;
	/// <summary>
	/// Represents a method that sets the pixel at the specified index.
	/// </summary>
	/// <param name="index">The zero-based index of the pixel.</param>
	/// <param name="value">The pixel that will be stored at the specified index.</param>
	/// <returns>The pixel at the specified index.</returns>
	public delegate TPixel SetPixel<TPixel>(int index, TPixel value) where TPixel : struct;
		
	/// <summary>
	/// Flips the specified image.
	/// </summary>
	/// <param name="w">The width of the image.</param>
	/// <param name="h">The height of the image.</param>
	/// <param name="getPixel">A <see cref="GetPixel"/> delegate that refers to the method to call to get a pixel at a specified index.</param>
	/// <param name="setPixel">A <see cref="SetPixel"/> delegate that refers to the method to call to set a pixel at a specified index.</param>
	/// <param name="mode">One of the <see cref="FlipMode"/> values that specifies the orientation to perform a flip operation.</param>
	/// <exception cref="ArgumentOutOfRangeException"><paramref name="w"/> or <paramref name="h"/> is less than or equal zero.</exception>
	/// <exception cref="ArgumentNullException"><paramref name="getPixel"/> or <paramref name="setPixel"/> is null.</exception>
	public static void Flip<TPixel>(int w, int h, GetPixel<TPixel> getPixel, SetPixel<TPixel> setPixel, FlipMode mode) where TPixel : struct {
		if (w <= 0) {
			throw new ArgumentOutOfRangeException("w");
		}
		if (h <= 0) {
			throw new ArgumentOutOfRangeException("h");
		}
		if (getPixel == null) {
			throw new ArgumentNullException("getPixel");
		}
		if (setPixel == null) {
			throw new ArgumentNullException("setPixel");
		}

		// Any mode other than Vertical flips horizontally. Pixels are indexed row-major as y * w +
		// x.
		var horizontal = (mode != FlipMode.Vertical);
		// The middle line of an odd dimension stays put: w = 5 gives half = 2, swapping columns 0
		// with 4 and 1 with 3.
		var half = horizontal ? (w / 2) : (h / 2);
		var lineX = 0;
		var lineY = 0;
		// Reads b before writing it, so both pixels survive the exchange.
		var swap = new Action<int, int>((a, b) => {
			var tmp = getPixel(b);
			setPixel(b, getPixel(a));
			setPixel(a, tmp);
		});
		var flipHorizontal = new Action(() => {
			for (var x = 0; x < half; x++) {
				var a = x;
				var b = w - x - 1;
				var i1 = lineY * w + a;
				var i2 = lineY * w + b;
				swap(i1, i2);
			}
		});
		var flipVertical = new Action(() => {
			for (var y = 0; y < half; y++) {
				var a = y;
				var b = h - y - 1;
				var i1 = a * w + lineX;
				var i2 = b * w + lineX;
				swap(i1, i2);
			}
		});

		// One pass per row for a horizontal flip and one per column for a vertical flip; the
		// captured lineX and lineY select the current line.
		var repeat = horizontal ? h : w;
		var lineAction = horizontal ? flipHorizontal : flipVertical;
		// Advanced after each pass so the next pass works on the following row or column.
		var lineNextAction = horizontal ? new Action(() => lineY++) : new Action(() => lineX++);
		for (var i = 0; i < repeat; i++) {
			lineAction();
			lineNextAction();
		}
	}
	
	/// <summary>
	/// Rotates the specified image.
	/// </summary>
	/// <param name="w">The width of the image.</param>
	/// <param name="h">The height of the image.</param>
	/// <param name="getPixel">A <see cref="GetPixel"/> delegate that refers to the method to call to get a pixel at a specified index.</param>
	/// <param name="setPixel">A <see cref="SetPixel"/> delegate that refers to the method to call to set a pixel at a specified index.</param>
	/// <param name="mode">One of the <see cref="ImageRotateMode"/> values that specifies a degree to perform the rotation.</param>
	/// <exception cref="ArgumentOutOfRangeException"><paramref name="w"/> or <paramref name="h"/> is less than or equal zero.</exception>
	/// <exception cref="ArgumentNullException"><paramref name="getPixel"/> or <paramref name="setPixel"/> is null.</exception>
	public static void Rotate<TPixel>(int w, int h, GetPixel<TPixel> getPixel, SetPixel<TPixel> setPixel, ImageRotateMode mode) where TPixel : struct {
		if (w <= 0) {
			throw new ArgumentOutOfRangeException("w");
		}
		if (h <= 0) {
			throw new ArgumentOutOfRangeException("h");
		}
		if (getPixel == null) {
			throw new ArgumentNullException("getPixel");
		}
		if (setPixel == null) {
			throw new ArgumentNullException("setPixel");
		}

		// Any mode other than Counterclockwise rotates clockwise.
		var clockwise = (mode != ImageRotateMode.Counterclockwise);
		var targetX = 0;
		var targetY = 0;
		// Clockwise maps (x, y) to (h - 1 - y, x); with w = 3 and h = 2, pixel (0, 0) goes to (1,
		// 0).
		var rotateClockwise = new Action<int, int>((x, y) => {
			targetX = h - 1 - y;
			targetY = x;
		});
		// Counterclockwise maps (x, y) to (y, w - 1 - x); with w = 3 and h = 2, pixel (0, 0) goes
		// to (0, 2).
		var rotateCounterclockwise = new Action<int, int>((x, y) => {
			targetX = y;
			targetY = w - 1 - x;
		});
		var rotateAction = clockwise ? rotateClockwise : rotateCounterclockwise;

		for (var y = 0; y < h; y++) {
			for (var x = 0; x < w; x++) {
				// 書き込むインデックスを計算しておく
				rotateAction(x, y);
				var sourceIndex = y * w + x;
				// The result is h wide and w tall, so destination rows use stride h: (0, 2) lands
				// at 2 * 2 + 0 = 4.
				var destIndex = targetY * h + targetX;
				setPixel(destIndex, getPixel(sourceIndex));
			}
		}
	}
}
}
