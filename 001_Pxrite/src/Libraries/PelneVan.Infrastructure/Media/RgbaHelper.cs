/*
 * Color arithmetic on 0–255 channel values, plus generic overloads for any struct that implements
 * IRgba32Color. The byte overloads do the math, and each generic overload passes the three color
 * channels (or all four, for Blend) through them. Because TRgba is a struct passed by value, every
 * generic method works on its own copy and returns that copy, so the caller's variable is never
 * changed. Alpha is left as it is everywhere except Blend, which mixes it too, and ToRgb, which
 * sets it to 255.
 */
using System;
namespace PelneVan.Media
{
    /// <summary>
    /// 表示色の操作やパレットの生成を容易にする、RGBAの各要素からなる色表現に対する拡張メソッドを提供します。
    /// </summary>
    public static class RgbaHelper
    {
        #region 定数
        /// <summary>
        /// グレースケールの生成に利用する赤色成分の重み付け係数を取得します。現在の値は 0.298912 です。
        /// </summary>
        public const double GrayscaleR = 0.298912;
        /// <summary>
        /// グレースケールの生成に利用する緑成分の重み付け係数を取得します。現在の値は 0.586611 です。
        /// </summary>
        public const double GrayscaleG = 0.586611;
        /// <summary>
        /// グレースケールの生成に利用する青成分の重み付け係数を取得します。現在の値は 0.114478 です。
        /// </summary>
        public const double GrayscaleB = 0.114478;
        #endregion
        #region メソッド
        /// <summary>
        /// 色成分を 0.0 から 1.0 までの浮動小数点数値から 0 から 255 までの整数値に変換し、その値を返します。
        /// </summary>
        /// <param name="value">整数値に変換する色成分の値を0.0から1.0までの間で指定します。</param>
        /// <returns>0から255までの間に正規化された色成分を返します。</returns>
        public static byte MakeComponent(double value)
        {
            // Clamps the input to 0.0–1.0 with MathHelper.Clamp, scales it to 0–255 and rounds
            // with Math.Round's default to-even rule, so 0.5 gives 127.5, which rounds to 128,
            // while 0.0 and 1.0 map to 0 and 255 exactly. The cast and 0xFF mask then narrow the
            // result to a byte.
            return (byte)((int)Math.Round(PelneVan.Core.MathHelper.Clamp(value, 0.0, 1.0) * 255.0) & 0xFF);
        }
        #region Is機能
        /// <summary>
        /// 色が白かどうかを判定します。
        /// </summary>
        /// <param name="r">対象となる色の赤色成分の0から255までの整数値。</param>
        /// <param name="g">対象となる色の緑色成分の0から255までの整数値。</param>
        /// <param name="b">対象となる色の青色成分の0から255までの整数値。</param>
        /// <returns>対象となる色が白の場合にtrue、それ以外の場合はfalseを返します。</returns>
        public static bool IsWhite(byte r, byte g, byte b)
        {
            // The default threshold 105 means a color counts as white once its grayscale value is
            // at least 150 (255 - 150 = 105).
            return IsWhite(r, g, b, 105);
        }
        /// <summary>
        /// 色が白かどうかを閾値を指定して判定します。
        /// </summary>
        /// <param name="r">対象となる色の赤色成分の0から255までの整数値。</param>
        /// <param name="g">対象となる色の緑色成分の0から255までの整数値。</param>
        /// <param name="b">対象となる色の青色成分の0から255までの整数値。</param>
        /// <param name="threshold">白を判定する際に利用する0から255までの範囲の閾値を指定します。</param>
        /// <returns>対象となる色が白の場合にtrue、それ以外の場合はfalseを返します。</returns>
        public static bool IsWhite(byte r, byte g, byte b, byte threshold)
        {
            // Only the weighted brightness is compared, so any hue with enough luminance passes,
            // not just near-equal R, G and B.
            var gray = RgbaHelper.Grayscale(r, g, b);
            // The subtraction is done in int, so it cannot wrap. For example, gray 150 gives 105
            // <= 105, which is white, and gray 149 gives 106, which is not.
            return ((byte.MaxValue - gray) <= threshold);
        }
        /// <summary>
        /// 色が白かどうかを判定します。
        /// </summary>
        /// <param name="value">対象となる色。</param>
        /// <returns>対象となる色が白の場合にtrue、それ以外の場合はfalseを返します。</returns>
        public static bool IsWhite<TRgba>(TRgba value)
            where TRgba : struct, IRgba32Color
        {
            // Alpha is ignored: a fully transparent white still reports true.
            return IsWhite(value.R, value.G, value.B);
        }
        /// <summary>
        /// 色が白かどうかを閾値を指定して判定します。
        /// </summary>
        /// <param name="value">対象となる色。</param>
        /// <param name="threshold">白を判定する際に利用する0から255までの範囲の閾値を指定します。</param>
        /// <returns>対象となる色が白の場合にtrue、それ以外の場合はfalseを返します。</returns>
        public static bool IsWhite<TRgba>(TRgba value, byte threshold)
            where TRgba : struct, IRgba32Color
        {
            return IsWhite(value.R, value.G, value.B, threshold);
        }
        #endregion
        #region 演算
        /// <summary>
        /// 指定した各色成分からグレースケールを計算して返します。
        /// </summary>
        /// <param name="r">0から255までの赤色成分の値。</param>
        /// <param name="g">0から255までの緑色成分の値。</param>
        /// <param name="b">0から255までの青色成分の値。</param>
        /// <returns>0から255までの範囲で計算されたグレースケールの値を返します。</returns>
        public static byte Grayscale(byte r, byte g, byte b)
        {
            // Weighted luminance sum truncated, not rounded, by the cast. For (100, 150, 200):
            // 29.8912 + 87.99165 + 22.8956 = 140.77845, which becomes 140. The three weights add
            // up to 1.000001, so (255, 255, 255) gives 255.000255, which still casts to 255.
            return (byte)(r * RgbaHelper.GrayscaleR + g * RgbaHelper.GrayscaleG + b * RgbaHelper.GrayscaleB);
        }
        /// <summary>
        /// 指定した色からグレースケールを計算して返します。
        /// </summary>
        /// <param name="value">対象となる色。</param>
        /// <returns>計算されたグレースケールを返します。</returns>
        public static TRgba Grayscale<TRgba>(TRgba value)
            where TRgba : struct, IRgba32Color
        {
            // One luminance value is written to all three color channels of the copy. The alpha of
            // the input is kept.
            var gray = RgbaHelper.Grayscale(value.R, value.G, value.B);
            value.R = gray;
            value.G = gray;
            value.B = gray;
            return value;
        }
        /// <summary>
        /// 指定した色成分の反転した値を計算して返します。
        /// </summary>
        /// <param name="value">反転する0から255までの色成分の値。</param>
        /// <returns>反転した色成分の値を返します。</returns>
        public static byte Invert(byte value)
        {
            // For example, 30 becomes 225, and inverting twice returns the original value.
            return (byte)(byte.MaxValue - value);
        }
        /// <summary>
        /// 指定した色を反転した値を計算して返します。
        /// </summary>
        /// <param name="value">反転する色。</param>
        /// <returns>反転した色を返します。</returns>
        public static TRgba Invert<TRgba>(TRgba value)
            where TRgba : struct, IRgba32Color
        {
            // Only the color channels are inverted, so an opaque color stays opaque.
            value.R = RgbaHelper.Invert(value.R);
            value.G = RgbaHelper.Invert(value.G);
            value.B = RgbaHelper.Invert(value.B);
            return value;
        }
        /// <summary>
        /// 加算によるオフセット値を設定した色成分を計算して返します。
        /// </summary>
        /// <param name="value">オフセット値を加算する0から255までの色成分の値。</param>
        /// <param name="delta">加算するオフセット値。</param>
        /// <returns>オフセット値を加算後の色成分を返します。</returns>
        public static byte Offset(byte value, int delta)
        {
            // The sum is taken in int, so it may leave 0–255 before the clamp below brings it
            // back.
            var c = value + delta;
            // Saturates instead of wrapping: 250 + 10 = 260 gives 255, and 5 + (-10) = -5 gives 0.
            if (c < byte.MinValue)
            {
                c = byte.MinValue;
            }
            else if (c > byte.MaxValue)
            {
                c = byte.MaxValue;
            }
            return (byte)c;
        }
        /// <summary>
        /// オフセット値を設定した指定した色を計算して返します。
        /// </summary>
        /// <param name="value">対象となる色。</param>
        /// <param name="delta">加算するオフセット値。</param>
        /// <returns>オフセット値を設定後の色を返します。</returns>
        public static TRgba Offset<TRgba>(TRgba value, int delta)
            where TRgba : struct, IRgba32Color
        {
            // The same delta is applied to every color channel, which brightens (positive) or
            // darkens (negative) the whole color. Each channel saturates on its own.
            value.R = RgbaHelper.Offset(value.R, delta);
            value.G = RgbaHelper.Offset(value.G, delta);
            value.B = RgbaHelper.Offset(value.B, delta);
            return value;
        }
        #endregion
        #region ブレンディング
        /// <summary>
        /// 背景色と前景色を指定してブレンディングした色成分を返します。
        /// </summary>
        /// <param name="background">背景色の各色成分の0から255までの値。</param>
        /// <param name="foreground">前景色の各色成分の0から255までの値。</param>
        /// <param name="alpha">合成比率を指定する0から255までの値。</param>
        /// <returns>計算されたブレンディングした色成分の値を返します。</returns>
        public static byte Blend(byte background, byte foreground, byte alpha)
        {
            // Linear interpolation from background toward foreground by alpha/255, truncated
            // toward zero by the cast. With bg 100, fg 200 and alpha 128: 100 × 128 / 255 =
            // 50.196, plus 100 gives 150. With bg 200, fg 100 and alpha 128 the result is 149.80,
            // which becomes 149. Alpha 0 returns the background and alpha 255 returns the
            // foreground exactly.
            return (byte)(((foreground - background) * alpha) / (double)byte.MaxValue + background);
        }
        /// <summary>
        /// 背景色と前景色を指定してブレンディングした色成分を返します。
        /// </summary>
        /// <param name="background">背景色の各色成分の0から255までの値。</param>
        /// <param name="foreground">前景色の各色成分の0から255までの値。</param>
        /// <param name="alphaValue">合成比率を指定する0.0から1.0までの値。</param>
        /// <returns>計算されたブレンディングした色成分の値を返します。</returns>
        public static byte Blend(byte background, byte foreground, double alphaValue)
        {
            // Same interpolation, but alphaValue is used directly as the fraction, so 0.5 between
            // 100 and 200 gives 150. The value is not clamped here.
            return (byte)((foreground - background) * alphaValue + background);
        }
        /// <summary>
        /// 背景色と前景色を指定して高速でブレンディングした色成分を返します。
        /// </summary>
        /// <param name="background">背景色の各色成分の0から255までの値。</param>
        /// <param name="foreground">前景色の各色成分の0から255までの値。</param>
        /// <param name="alpha">合成比率を指定する0から255までの値。</param>
        /// <returns>計算されたブレンディングした色成分の値を返します。</returns>
        public static byte FastBlend(byte background, byte foreground, byte alpha)
        {
            // Divides by 256 with a shift instead of dividing by 255, so alpha 255 does not quite
            // reach the foreground: bg 0, fg 255 gives 65025 >> 8 = 254. For a negative difference
            // the arithmetic shift rounds down: bg 200, fg 100, alpha 128 gives -12800 >> 8 = -50,
            // so the result is 150.
            return (byte)((((foreground - background) * alpha) >> 8) + background);
        }
        /// <summary>
        /// 背景色と前景色を指定してブレンディングした色を返します。
        /// </summary>
        /// <param name="background">背景色。</param>
        /// <param name="foreground">前景色。</param>
        /// <param name="alpha">合成比率を指定する0から255までの値。</param>
        /// <returns>計算されたブレンディングした色を返します。</returns>
        public static TRgba Blend<TRgba>(TRgba background, TRgba foreground, byte alpha)
            where TRgba : struct, IRgba32Color
        {
            // The result starts from a default TRgba, and every one of the four channels, alpha
            // included, is filled with the exact byte Blend, not FastBlend.
            var dest = new TRgba();
            dest.R = Blend(background.R, foreground.R, alpha);
            dest.G = Blend(background.G, foreground.G, alpha);
            dest.B = Blend(background.B, foreground.B, alpha);
            dest.A = Blend(background.A, foreground.A, alpha);
            return dest;
        }
        #endregion
        #region コンバータ
        /// <summary>
        /// 指定された色のアルファ値を255に設定した色を返します。
        /// </summary>
        /// <param name="value">設定する色を指定します。</param>
        /// <returns>アルファ値が255に設定された同じ色を返します。</returns>
        public static TRgba ToRgb<TRgba>(this TRgba value)
            where TRgba : struct, IRgba32Color
        {
            // Extension method that makes the returned copy fully opaque and keeps its color
            // channels.
            value.A = 255;
            return value;
        }
        #endregion
        #endregion
    }
}
