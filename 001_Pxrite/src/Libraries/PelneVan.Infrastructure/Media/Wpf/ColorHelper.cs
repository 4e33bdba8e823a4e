using System.Windows.Media;
namespace PelneVan.Media.Wpf
{
    /// <summary>
    /// 色コンポーネントを容易に扱うヘルパーメソッドを提供します。
    /// </summary>
    public static class ColorHelper
    {
        /// <summary>
        /// 対象を WPF の色構造体に変換し、その値を返します。
        /// </summary>
        public static Color ToWpfColor(this Rgba32Color value)
        {
            // WPF takes alpha first, unlike Rgba32Color, so the argument order is deliberate.
            return Color.FromArgb(value.A, value.R, value.G, value.B);
        }

        /// <summary>
        /// 指定された WPF の色構造体から RGBA 色構造体に変換します。
        /// </summary>
        public static Rgba32Color ToRgba32(this Color value)
        {
            // Alpha goes last here, which is the reverse of Color.FromArgb.
            return Rgba32Color.FromRgba(value.R, value.G, value.B, value.A);
        }
    }
}
