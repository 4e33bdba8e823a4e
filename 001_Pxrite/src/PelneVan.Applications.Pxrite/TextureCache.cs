/*
 * WPF side of the generic texture cache. Textures are BGRA32 writeable bitmaps at 96 DPI.
 * UpdateTexture repaints palette-drawn pixels into a texture, clipped to the bitmap, between Lock
 * and Unlock.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite
{
    /// <summary>
    /// ビットマップをパレットで描いた WPF のテクスチャをキャッシュします。
    /// </summary>
    public class TextureCache : TextureCache<WriteableBitmap>
    {
        protected override WriteableBitmap CreateTexture(Vector2I size)
        {
            return new WriteableBitmap(size.X, size.Y, 96, 96, PixelFormats.Bgra32, null);
        }

        protected override void UpdateTexture(Entry entry, Rect2I bounds)
        {
            var texture = entry.Texture;
            bounds.Intersect(new Rect2I(entry.Bitmap.Size));
            if (bounds.IsEmpty)
            {
                return;
            }

            texture.Lock();
            try
            {
                if (entry.Region != null)
                {
                    ImagingHelper.Draw(texture.BackBuffer, texture.BackBufferStride, entry.Bitmap, entry.Palette, entry.Region);
                    // With a region present the whole bitmap is redrawn, so the dirty rectangle is
                    // widened to the full size.
                    bounds = new Rect2I(entry.Bitmap.Size);
                }
                else
                {
                    ImagingHelper.Draw(texture.BackBuffer, texture.BackBufferStride, Vector2I.Zero, entry.Bitmap, entry.Palette, bounds, true, true);
                }
                texture.AddDirtyRect(new Int32Rect(bounds.X1, bounds.Y1, bounds.SizeX, bounds.SizeY));
            }
            finally
            {
                // Unlocking in finally keeps the back buffer from staying locked when drawing
                // throws.
                texture.Unlock();
            }
        }
    }
}
