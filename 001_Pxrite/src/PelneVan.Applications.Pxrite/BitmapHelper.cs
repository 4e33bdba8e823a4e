/*
 * Converts between WPF bitmaps and the application's palette-based images. Loading runs FromFile
 * into Convert(BitmapSource), which turns 1, 4 and 8 bit palette images straight into 8-bit
 * indexes, and turns 24 or 32 bit BGR images into indexes only when their distinct colors fit in
 * one ColorPalette. Export runs the other way. Each ToBmp overload allocates a WriteableBitmap and
 * fills its back buffer through ImagingHelper.Draw between Lock and Unlock. The Indexed8 path
 * writes index pixels directly instead. The two ToBmp overloads that scale check the scaled size
 * with IsValidBmpSize first. Files that cannot be decoded and allocations that fail with
 * OutOfMemoryException give null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Media;
using PelneVan.Media.Wpf;

namespace PelneVan.Applications.Pxrite
{
    /// <summary>
    /// BMP形式の画像を作成するためのメソッドを公開します。
    /// </summary>
    public static class BitmapHelper
    {
        /// <summary>
        /// サイズが適切かどうかを取得します。
        /// </summary>
        /// <param name="value">判定するサイズ。</param>
        /// <returns><paramref name="value"/> がBMP形式として適切なサイズなら <see langword="true"/>。</returns>
        public static bool IsValidBmpSize(Vector2I value)
        {
            // Both sides must pass: 10240 by 1 is accepted, while 0 by 5 or 10241 by 5 is
            // rejected.
            return IsValidBmpSizeValue(value.X)
                && IsValidBmpSizeValue(value.Y);
        }

        /// <summary>
        /// 現在の所では1辺が10240ピクセルを超えるのは避けたい…。
        /// </summary>
        private static bool IsValidBmpSizeValue(int value)
        {
            // The range is 1 to 10240 inclusive, so zero and negative sizes are rejected as well
            // as large ones.
            return (0 < value) && (value <= 10240);
        }

        /// <summary>
        /// ファイルから画像を作成します。
        /// </summary>
        /// <param name="fileInfo">読み込むファイル。</param>
        /// <returns>読み込んだ画像。</returns>
        public static Image FromFile(FileInfo fileInfo)
        {
            if (fileInfo == null)
            {
                throw new ArgumentNullException("fileInfo");
            }

            BitmapDecoder decoder = null;
            try
            {
                // OnLoad decodes the whole image here, so the file is not read again when frames
                // are used. IgnoreImageCache makes a file changed on disk be read again rather
                // than taken from the cache. PreservePixelFormat keeps the file's own format, so
                // Convert can see its bit depth and palette.
                decoder = BitmapDecoder.Create(new Uri(fileInfo.FullName), BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
            }
            catch (NotSupportedException)
            {
            }
            catch (FileFormatException)
            {
            }
            // Unsupported or malformed files leave decoder null through the swallowed exceptions
            // above and end here as null, the same as a file with no frames.
            if ((decoder == null) || (decoder.Frames.Count <= 0))
            {
                return null;
            }

            // Only the first frame is used; any further frames of a multi-frame file are ignored.
            var frame = decoder.Frames[0];
            if (frame == null)
            {
                return null;
            }

            // This is null when the pixel format is not handled or there are too many colors to
            // index; see Convert(BitmapSource).
            var image = Convert(frame);
            if (image == null)
            {
                return null;
            }

            // Sorting makes the earlier of the two file times the creation time and the later one
            // the modification time, even when the file system reports a creation time after the
            // last write.
            List<DateTime> dates = new List<DateTime>() { fileInfo.CreationTime, fileInfo.LastWriteTime };
            dates.Sort();
            image.Info.CreationTime = dates.First();
            image.Info.ModificationTime = dates.Last();
            image.Info.Title = Path.GetFileNameWithoutExtension(fileInfo.FullName);

            // The palette gets the same times as the image, since both come from the same file.
            image.Palette.Info.CreationTime = image.Info.CreationTime;
            image.Palette.Info.ModificationTime = image.Info.ModificationTime;

            return image;
        }

        /// <summary>
        /// <see cref="Screen"/> をBMPに変換します。
        /// </summary>
        /// <param name="screen">空間。</param>
        /// <param name="props">画像を作る際のオプション。</param>
        /// <returns>変換した画像。</returns>
        public static BitmapSource ToBmp(Screen screen, ImageExportProps props)
        {
            if (screen == null)
            {
                throw new ArgumentNullException("screen");
            }
            if (props == null)
            {
                throw new ArgumentNullException("props");
            }

            // The output size is the screen size multiplied by the export scaling. It is checked
            // before allocation, so an empty or oversized result returns null instead of
            // attempting a huge WriteableBitmap.
            var realSize = screen.Size * props.Scaling;
            if (!IsValidBmpSize(realSize))
            {
                return null;
            }

            WriteableBitmap wb = null;
            try
            {
                wb = new WriteableBitmap(
                    realSize.X,
                    realSize.Y,
                    96.0,
                    96.0,
                    PixelFormats.Bgra32,
                    null);
            }
            catch (OutOfMemoryException)
            {
                return null;
            }

            // The back buffer may only be written and marked dirty while it is locked. The finally
            // block makes Unlock run even if drawing throws.
            wb.Lock();
            try
            {
                // Bounds here are in unscaled screen coordinates; the scaling is passed to
                // ImagingHelper.Draw.
                var screenBounds = new Rect2I(screen.Size);
                // Sprites are drawn in list order and null entries are skipped, so each sprite is
                // drawn after those before it.
                foreach (Sprite sprite in screen.Sprites.Where(item => item != null))
                {
                    var spriteLocation = sprite.Location;
                    var spriteSize = sprite.Size;
                    var spriteBounds = new Rect2I(spriteLocation, spriteSize);
                    // Each sprite is clipped to the screen, so a sprite partly off-screen
                    // contributes only the part left by the intersection, and the IsEmpty check
                    // skips it when nothing is left.
                    spriteBounds.Intersect(screenBounds);

                    if (!spriteBounds.IsEmpty)
                    {
                        // r is the visible part in the sprite's own coordinates. For example, a
                        // sprite at (-4, 2) whose clipped bounds start at (0, 2) gives an r
                        // starting at (4, 0) with the clipped size.
                        var r = new Rect2I(spriteBounds.Location - spriteLocation, spriteBounds.Size);
                        // The sprite's own palette takes priority over its image's palette. The
                        // export option overrides the sprite's transparency setting whenever it
                        // has a value.
                        ImagingHelper.Draw(
                            wb.BackBuffer,
                            wb.BackBufferStride,
                            spriteLocation,
                            sprite.Image.Bitmap,
                            sprite.Palette ?? sprite.Image.Palette,
                            r,
                            (props.TransparentBackground ?? sprite.TransparentBackground),
                            false,
                            props.Scaling);
                    }
                }

                // The whole scaled area is marked dirty once after all sprites are drawn, rather
                // than once per sprite.
                wb.AddDirtyRect(new Int32Rect(0, 0, realSize.X, realSize.Y));
            }
            finally
            {
                wb.Unlock();
            }
            // Freezing after Unlock makes the bitmap read-only before it is returned or drawn into
            // the visual below.
            wb.Freeze();

            // With a transparent background, the Bgra32 bitmap is returned as it is, alpha
            // included.
            if (props.TransparentBackground ?? screen.TransparentBackground)
            {
                return wb;
            }

            // 背景を透明にしないためRenderTargetBitmapに描く

            var drawingVisual = new DrawingVisual();
            using (var dc = drawingVisual.RenderOpen())
            {
                // The background rectangle is drawn first and the sprite bitmap over it, so pixels
                // left transparent by Draw show the screen's background color.
                var bgColor = screen.BackgroundColor.ToWpfColor();
                var brush = new SolidColorBrush(bgColor);
                var rect = new Rect(realSize.ToSize());
                dc.DrawRectangle(brush, null, rect);
                dc.DrawImage(wb, rect);
            }

            // The render target matches the scaled size at 96 DPI, so each drawing unit maps to
            // one pixel.
            var rtb = new RenderTargetBitmap(
                    realSize.X,
                    realSize.Y,
                    96.0,
                    96.0,
                    PixelFormats.Default);
            rtb.Render(drawingVisual);
            rtb.Freeze();

            return rtb;
        }

        /// <summary>
        /// <see cref="Sprite"/> をBMPに変換します。
        /// </summary>
        /// <param name="sprite">スプライト。</param>
        /// <returns>変換した画像。</returns>
        /// <remarks>
        /// 透過色は変更しません。
        /// とりあえずデバッグ用の機能。
        /// </remarks>
        public static BitmapSource ToBmp(Sprite sprite)
        {
            if (sprite == null)
            {
                throw new ArgumentNullException("sprite");
            }

            // Same palette choice as elsewhere: the sprite's palette first, then the image's
            // palette. With neither, there is nothing to map the indexes to.
            var palette = sprite.Palette ?? sprite.Image.Palette;
            if (palette == null)
            {
                return null;
            }

            var region = sprite.Image.Region;
            // When the image has a region, only that region is kept, with any area outside it
            // filled using the background index; otherwise the whole bitmap is used.
            var bmp = (region != null) ? sprite.Image.Bitmap.Crop(region, palette.BackgroundColorIndex) : sprite.Image.Bitmap;
            if (bmp == null)
            {
                return null;
            }

            var size = bmp.Size;
            // r covers the whole bitmap, cropped or not, starting at zero. It serves both as the
            // area to draw and as the dirty rectangle.
            var r = new Rect2I(size);
            WriteableBitmap wb = null;
            try
            {
                wb = new WriteableBitmap(
                    size.X,
                    size.Y,
                    96.0,
                    96.0,
                    PixelFormats.Bgra32,
                    null);
            }
            catch (OutOfMemoryException)
            {
                return null;
            }

            wb.Lock();
            try
            {
                ImagingHelper.Draw(
                    wb.BackBuffer,
                    wb.BackBufferStride,
                    Vector2I.Zero,
                    bmp,
                    palette,
                    r,
                    true,
                    true);
                wb.AddDirtyRect(new Int32Rect(r.X1, r.Y1, r.SizeX, r.SizeY));
            }
            finally
            {
                wb.Unlock();
            }
            // The result is the bitmap at its own size, with no scaling applied.
            return wb;
        }

        /// <summary>
        /// ピクセル形式をWPFのピクセル形式に変換します。
        /// </summary>
        /// <param name="source">変換するピクセル形式。</param>
        /// <returns>変換したピクセル形式。</returns>
        public static System.Windows.Media.PixelFormat Convert(Model.PixelFormat source)
        {
            // Only the three model formats have direct WPF counterparts; any other value falls
            // back to Bgra32.
            switch (source)
            {
                case Model.PixelFormat.Indexed8:
                    return PixelFormats.Indexed8;
                case Model.PixelFormat.Bgr24:
                    return PixelFormats.Bgr24;
                case Model.PixelFormat.Bgra32:
                    return PixelFormats.Bgra32;
                default:
                    return PixelFormats.Bgra32;
            }
        }

        /// <summary>
        /// <see cref="ColorPalette"/> を <see cref="BitmapPalette"/> に変換します。
        /// </summary>
        /// <param name="source">変換するパレット。</param>
        /// <param name="transparentBackground">背景色を透明にするなら <see langword="true"/>。</param>
        /// <returns>変換したパレット。</returns>
        public static BitmapPalette Convert(ColorPalette source, bool transparentBackground)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // The array holds converted WPF color structs, so lowering alpha here affects only the
            // returned palette. For example, with BackgroundColorIndex 0 and transparentBackground
            // true, entry 0 keeps its RGB but gets alpha 0.
            var colors = source.CopyColors().Select(item => item.ToWpfColor()).ToArray();
            if (transparentBackground)
            {
                colors[source.BackgroundColorIndex].A = 0;
            }
            return new BitmapPalette(colors);
        }

        /// <summary>
        /// <see cref="Sprite"/> を画像出力のオプションに従ってBMPに変換します。
        /// </summary>
        /// <param name="sprite">スプライト。</param>
        /// <param name="props">画像を作る際のオプション。</param>
        /// <returns>変換した画像。</returns>
        public static BitmapSource ToBmp(Sprite sprite, ImageExportProps props)
        {
            if (sprite == null)
            {
                throw new ArgumentNullException("sprite");
            }
            if (props == null)
            {
                throw new ArgumentNullException("props");
            }

            // The size is checked before any allocation, and an invalid scaled size returns null.
            var realSize = sprite.Size * props.Scaling;
            if (!IsValidBmpSize(realSize))
            {
                return null;
            }

            var palette = sprite.Palette ?? sprite.Image.Palette;
            // A non-null export option overrides the sprite's own transparency setting.
            bool transparentBackground = props.TransparentBackground ?? sprite.TransparentBackground;

            // Indexed8 output keeps palette indexes as the pixel values, so no colors are drawn.
            // Transparency then exists only as the alpha of the background palette entry.
            if (props.PixelFormat == Model.PixelFormat.Indexed8)
            {
                var bmpPalette = Convert(palette, transparentBackground);
                // The index bitmap is enlarged by the scaling factor so that its size matches
                // realSize.
                var resized = Bitmap.Resize(sprite.Image.Bitmap, props.Scaling);
                WriteableBitmap indexed = null;
                try
                {
                    indexed = new WriteableBitmap(
                        realSize.X,
                        realSize.Y,
                        96.0,
                        96.0,
                        PixelFormats.Indexed8,
                        bmpPalette);
                }
                catch (OutOfMemoryException)
                {
                    return null;
                }

                // Rows are rounded up to whole bytes, which at 8 bits per pixel equals the width:
                // 33 pixels gives (264 + 7) / 8 = 33 bytes.
                int stride = (realSize.X * indexed.Format.BitsPerPixel + 7) / 8;
                indexed.WritePixels(new Int32Rect(0, 0, realSize.X, realSize.Y), resized.CopyPixels(), stride, 0);
                return indexed;
            }

            WriteableBitmap wb = null;
            try
            {
                wb = new WriteableBitmap(
                    realSize.X,
                    realSize.Y,
                    96.0,
                    96.0,
                    PixelFormats.Bgra32,
                    null);
            }
            catch (OutOfMemoryException)
            {
                return null;
            }

            wb.Lock();
            try
            {
                var spriteSize = sprite.Size;
                // Unlike the screen export, this draws the full sprite rectangle at the origin
                // without clipping, because the bitmap is the sprite size times Scaling.
                ImagingHelper.Draw(
                    wb.BackBuffer,
                    wb.BackBufferStride,
                    Vector2I.Zero,
                    sprite.Image.Bitmap,
                    palette,
                    new Rect2I(spriteSize),
                    transparentBackground,
                    true,
                    props.Scaling);
                wb.AddDirtyRect(new Int32Rect(0, 0, realSize.X, realSize.Y));
            }
            finally
            {
                wb.Unlock();
            }
            return wb;
        }

        /// <summary>
        /// <see cref="BitmapSource"/> を画像に変換します。
        /// </summary>
        /// <param name="source">変換する画像。</param>
        /// <returns>変換した画像。変換できなければ <see langword="null"/>。</returns>
        public static Image Convert(BitmapSource source)
        {
            // The stride is the packed row length rounded up to whole bytes. A width of 10 gives
            // (10 + 7) / 8 = 2 bytes at 1 bit per pixel and 30 bytes at 24 bits.
            int width = source.PixelWidth;
            int height = source.PixelHeight;
            int stride = (width * source.Format.BitsPerPixel + 7) / 8;
            // palette and pixels8 are filled either by one of the cases below or by makeIndexed;
            // if either stays null, the conversion fails.
            ColorPalette palette = null;
            byte[] pixels8 = null;

            // 使われている色が少なければインデックスカラーにする
            Action<int[]> makeIndexed = (int[] colors) =>
            {
                // More distinct colors than a ColorPalette holds leaves palette and pixels8 null,
                // so the whole conversion returns null.
                var distinctColors = colors.Distinct().ToArray();
                if (distinctColors.Length > ColorPalette.ColorCount)
                {
                    return;
                }
                // Sorting lets BinarySearch find each pixel's color, and a color's position in the
                // sorted array becomes its palette index. For example, colors {C, A, C} with A < C
                // as ints give the palette [A, C] and the pixels {1, 0, 1}.
                Array.Sort(distinctColors);

                palette = new ColorPalette();
                for (int i = 0; i < distinctColors.Length; i++)
                {
                    palette.SetColor((byte)i, new Rgba32Color(distinctColors[i]));
                }

                pixels8 = new byte[height * width];
                for (int i = 0; i < colors.Length; i++)
                {
                    // Every pixel color is present in distinctColors, so the search always finds a
                    // non-negative index.
                    pixels8[i] = (byte)Array.BinarySearch(distinctColors, colors[i]);
                }
            };

            switch (source.Format.BitsPerPixel)
            {
                case 1:
                    if (source.Palette != null)
                    {
                        palette = Convert(source.Palette);
                        var packed = new byte[height * stride];
                        source.CopyPixels(packed, stride, 0);
                        pixels8 = new byte[height * width];
                        for (int y = 0; y < height; y++)
                        {
                            for (int x = 0; x < width; x++)
                            {
                                // Eight pixels are packed per byte, the leftmost in the high bit.
                                // For example, x = 10 reads byte 1 of the row and shifts by 7 - 2
                                // = 5.
                                byte value = packed[x / 8 + y * stride];
                                int shift = 7 - x % 8;
                                pixels8[x + y * width] = (byte)((value >> shift) & 1);
                            }
                        }
                    }
                    break;
                case 4:
                    if (source.Palette != null)
                    {
                        palette = Convert(source.Palette);
                        var packed = new byte[height * stride];
                        source.CopyPixels(packed, stride, 0);
                        pixels8 = new byte[height * width];
                        for (int y = 0; y < height; y++)
                        {
                            for (int x = 0; x < width; x++)
                            {
                                byte value = packed[x / 2 + y * stride];
                                // Two pixels are packed per byte, with even x in the high nibble.
                                // For example, x = 3 reads byte 1 of the row and takes its low
                                // nibble.
                                int shift = ((x & 1) == 0) ? 4 : 0;
                                pixels8[x + y * width] = (byte)((value >> shift) & 15);
                            }
                        }
                    }
                    break;
                case 8:
                    if (source.Palette != null)
                    {
                        palette = Convert(source.Palette);
                        pixels8 = new byte[height * width];
                        // At 8 bits per pixel the row length equals the width, so the indexes are
                        // copied straight into pixels8 without unpacking.
                        source.CopyPixels(pixels8, width, 0);
                    }
                    break;
                case 24:
                    var pixels24 = new byte[height * stride];
                    source.CopyPixels(pixels24, stride, 0);
                    // Other 24-bit formats such as Rgb24 are not handled and end as null below.
                    if (source.Format == PixelFormats.Bgr24)
                    {
                        makeIndexed(FromBgr(pixels24, width, height, stride, 3));
                    }
                    break;
                case 32:
                    var pixels32 = new byte[height * stride];
                    source.CopyPixels(pixels32, stride, 0);
                    // Both 32-bit BGR formats are read the same way. FromBgr skips the fourth
                    // byte, so any alpha in Bgra32 is replaced by full opacity.
                    if ((source.Format == PixelFormats.Bgr32) || (source.Format == PixelFormats.Bgra32))
                    {
                        makeIndexed(FromBgr(pixels32, width, height, stride, 4));
                    }
                    break;
            }

            // Palette formats without a palette, unhandled formats and bitmaps with too many
            // colors all end here.
            if (palette == null)
            {
                return null;
            }
            if (pixels8 == null)
            {
                return null;
            }

            var image = new Image(new Vector2I(width, height));
            // pixels8 is row-major, indexed as x + y * width, with width * height entries,
            // matching the image size created above.
            image.Bitmap.Fill(pixels8);
            image.Palette = palette;
            return image;
        }

        private static ColorPalette Convert(BitmapPalette source)
        {
            var palette = new ColorPalette();
            // Entry i of the WPF palette becomes index i; a shorter palette leaves the remaining
            // ColorPalette entries as constructed.
            for (int i = 0; i < source.Colors.Count; i++)
            {
                var color = source.Colors[i];
                palette.SetColor((byte)i, Rgba32Color.FromRgba(color.R, color.G, color.B, color.A));
            }
            return palette;
        }

        private static int[] FromBgr(byte[] pixels, int w, int h, int stride, int elementCount)
        {
            // One packed color is stored per pixel in row-major order, leaving out any stride
            // padding.
            var colors = new int[h * w];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // elementCount is bytes per pixel (3 or 4). For example, x = 2, y = 1,
                    // elementCount 3 and stride 12 give offset 6 + 12 = 18.
                    int offset = x * elementCount + y * stride;
                    byte b = pixels[offset];
                    byte g = pixels[offset + 1];
                    byte r = pixels[offset + 2];
                    // Alpha is always set to 255, so transparency in the source is not kept.
                    colors[x + y * w] = Rgba32Color.MakeRgba(r, g, b, byte.MaxValue);
                }
            }
            return colors;
        }
    }
}
