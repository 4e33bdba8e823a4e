/*
 * Computes the size at which an image fits inside a container while keeping its aspect ratio,
 * shrinking it only when it is larger than the container and never enlarging it.
 */
using System;
namespace PelneVan.Media
{
    /// <summary>
    /// サイズに対する拡張メソッドを提供します。
    /// </summary>
    public static class SizeHelper
    {
        #region メソッド
        /// <summary>
        /// 縮小画像のサイズを取得します。
        /// </summary>
        /// <param name="imageSize">対象となるサイズを指定します。</param>
        /// <param name="containerSize">縮小時のコンテナサイズを指定します。</param>
        /// <returns>縮小画像のサイズを返します。</returns>
        public static Vector2I GetThumbnailSize(Vector2I imageSize, Vector2I containerSize)
        {
            // Both sizes must be strictly positive. A zero or negative side throws, which also
            // keeps the aspect division below from dividing by zero.
            if (imageSize.X <= 0
                || imageSize.Y <= 0)
            {
                throw new ArgumentOutOfRangeException("imageSize");
            }
            if (containerSize.X <= 0
                || containerSize.Y <= 0)
            {
                throw new ArgumentOutOfRangeException("containerSize");
            }
            // 画像が小さい場合は縮小不要
            if (imageSize.X <= containerSize.X
                && imageSize.Y <= containerSize.Y)
            {
                // An image that already fits in both directions comes back unchanged.
                return imageSize;
            }
            // 幅に合わせるか高さに合わせるかを判定
            var fitToWidth = false;
            // For a square container the longer image side decides, and a square image (equal
            // sides) fits to width. Otherwise the code compares the aspect ratios by
            // cross-multiplying in long, which avoids both division and int overflow. Image
            // 400×200 in container 100×80: 400 × 80 = 32000 ≥ 200 × 100 = 20000, so it fits to
            // width.
            if (containerSize.X == containerSize.Y)
            {
                // コンテナのサイズが正方形なら長辺のサイズを基に判定
                fitToWidth = (Math.Max(imageSize.X, imageSize.Y) == imageSize.X);
            }
            else
            {
                // そうでなければ画像とコンテナの縦横比を基に判定
                fitToWidth = ((long)imageSize.X * containerSize.Y >= (long)imageSize.Y * containerSize.X);
            }
            // 画像の縦横比を計算
            var aspect = (double)imageSize.X / imageSize.Y;
            var size = Vector2I.Zero;
            if (fitToWidth)
            {
                // コンテナの幅に合わせてリサイズ
                size.X = containerSize.X;
                // Continuing the example, the aspect is 2.0, so the height is Math.Round(100 /
                // 2.0) = 50 and the result is 100×50.
                size.Y = (int)Math.Round(containerSize.X / aspect);
            }
            else
            {
                // コンテナの高さに合わせてリサイズ
                size.X = (int)Math.Round(containerSize.Y * aspect);
                // When fitting to height, the width comes from the container height times the
                // aspect, rounded: an image 200×400 in 100×80 gets round(80 × 0.5) = 40, giving
                // 40×80.
                size.Y = containerSize.Y;
            }
            return size;
        }
        #endregion
    }
}
