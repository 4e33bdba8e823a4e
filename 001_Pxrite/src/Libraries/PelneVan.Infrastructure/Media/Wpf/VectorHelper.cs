/*
 * Extension methods that convert between the integer Vector2I and the WPF double-based Point and
 * Size structures, using a different rounding rule for each direction.
 */
using System;
using System.Windows;
namespace PelneVan.Media.Wpf
{
    /// <summary>
    /// ベクトルコンポーネントを容易に扱うヘルパーメソッドを提供します。
    /// </summary>
    public static class VectorHelper
    {
        #region メソッド
        #region Windowsベクトルへの変換
        /// <summary>
        /// 対象を2次元ポイント構造体に変換し、その値を返します。
        /// </summary>
        /// <param name="value">対象となる項目を指定します。</param>
        /// <returns>生成された2次元ポイント構造体を返します。</returns>
        public static Point ToPoint(this Vector2I value)
        {
            // The int components become exact doubles, so this direction loses nothing.
            return new Point(value.X, value.Y);
        }
        /// <summary>
        /// 対象をサイズ構造体に変換し、その値を返します。
        /// </summary>
        /// <param name="value">対象となる項目を指定します。</param>
        /// <returns>生成されたサイズ構造体を返します。</returns>
        public static Size ToSize(this Vector2I value)
        {
            // A WPF Size cannot hold negative dimensions, so negative components are raised to 0,
            // for example (-3, 5) becomes 0×5.
            return new Size(
                Math.Max(0, value.X),
                Math.Max(0, value.Y));
        }
        #endregion
        #region ベクトルへの変換
        /// <summary>
        /// 指定された2次元ポイント構造体から2次元ベクトル構造体に変換します。
        /// </summary>
        /// <param name="value">変換する元の座標値を指定します。</param>
        /// <returns>変換された2次元ベクトル構造体を返します。</returns>
        public static Vector2I ToVector2I(this Point value)
        {
            // Floors rather than truncates, so a point inside a pixel maps to that pixel even left
            // of or above the origin: (-1.5, 2.7) becomes (-2, 2).
            return new Vector2I((int)Math.Floor(value.X), (int)Math.Floor(value.Y));
        }

        /// <summary>
        /// 指定されたサイズ構造体から2次元ベクトル構造体に変換します。
        /// </summary>
        /// <param name="value">変換する元の座標値を指定します。</param>
        /// <returns>変換された2次元ベクトル構造体を返します。</returns>
        public static Vector2I ToVector2I(this Size value)
        {
            // The cast truncates toward zero. For the non-negative finite values a Size normally
            // holds this matches floor, so 10.9 × 3.2 becomes (10, 3).
            return new Vector2I((int)value.Width, (int)value.Height);
        }
        #endregion
        #endregion
    }
}
