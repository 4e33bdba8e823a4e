/*
 * Represents colours as hue, saturation and brightness, and plots integer line segments. HsbColor
 * passes hue through MathHelper.WrapAround with 360 and saturation and brightness through
 * MathHelper.Clamp with 0 and 1 in its constructor and setters. It converts from any IRgba32Color
 * using the largest and smallest channels, and back to Rgba32Color through six 60-degree hue
 * sectors. LinePlotter appends the points of a segment to a list with Bresenham stepping, both
 * endpoints included.
 */
using System;
using System.Collections.Generic;

namespace PelneVan.Media
{
    /// <summary>
    /// 色相彩度明度色空間に基づいた色情報を表わします。
    /// </summary>
    public struct HsbColor : IEquatable<HsbColor>
    {
        float hue;
        float saturation;
        float brightness;

        /// <summary>
        /// HsbColor クラスを初期化します。
        /// </summary>
        /// <param name="hue">色相。</param>
        /// <param name="saturation">彩度。</param>
        /// <param name="brightness">明度。</param>
        public HsbColor(float hue, float saturation, float brightness)
        {
            // The constructor applies the same wrapping and clamping as the property setters;
            // default(HsbColor) skips it and is all zeros.
            this.hue = Core.MathHelper.WrapAround(hue, 360.0f);
            this.saturation = Core.MathHelper.Clamp(saturation, 0.0f, 1.0f);
            this.brightness = Core.MathHelper.Clamp(brightness, 0.0f, 1.0f);
        }

        /// <summary>
        /// 色相の値を取得します。
        /// </summary>
        public float Hue
        {
            get { return this.hue; }
            set { this.hue = Core.MathHelper.WrapAround(value, 360.0f); }
        }

        /// <summary>
        /// 彩度の値を取得します。
        /// </summary>
        public float Saturation
        {
            get { return this.saturation; }
            set { this.saturation = Core.MathHelper.Clamp(value, 0.0f, 1.0f); }
        }

        /// <summary>
        /// 明度の値を取得します。
        /// </summary>
        public float Brightness
        {
            get { return this.brightness; }
            set { this.brightness = Core.MathHelper.Clamp(value, 0.0f, 1.0f); }
        }

        /// <summary>
        /// 2つの <see cref="HsbColor"/> オブジェクトが等しいかどうかを調べます。
        /// </summary>
        /// <param name="lhs">一つ目の <see cref="HsbColor"/> 構造体。</param>
        /// <param name="rhs">二つ目の <see cref="HsbColor"/> 構造体。</param>
        /// <returns>valueが等しければ True、等しくなければ False を返します。</returns>
        public static bool operator ==(HsbColor lhs, HsbColor rhs)
        {
            // float.Epsilon is the smallest positive float, so components must match almost
            // exactly; no wider tolerance is applied.
            return
                    Math.Abs(lhs.hue - rhs.hue) <= float.Epsilon &&
                    Math.Abs(lhs.saturation - rhs.saturation) <= float.Epsilon &&
                    Math.Abs(lhs.brightness - rhs.brightness) <= float.Epsilon;
        }

        /// <summary>
        /// 2つの <see cref="HsbColor"/> オブジェクトが等しくないかどうかを調べます。
        /// </summary>
        /// <param name="lhs">一つ目の <see cref="HsbColor"/> 構造体。</param>
        /// <param name="rhs">二つ目の <see cref="HsbColor"/> 構造体。</param>
        /// <returns>valueが等しければ False 、等しくなければ True を返します。</returns>
        public static bool operator !=(HsbColor lhs, HsbColor rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// 赤緑青色空間の色情報から色相彩度明度空間に変換した値を
        /// <see cref="HsbColor"/> 構造体の新しいインスタンスを初期化します。
        /// </summary>
        /// <typeparam name="TRgba">色の32ビットアルファ付きR8G8B8表現した構造体。</typeparam>
        /// <param name="source">変換の元となる色情報。</param>
        /// <returns>変換した値。</returns>
        public static HsbColor FromRgb<TRgba>(TRgba source) where TRgba : struct, IRgba32Color
        {
            var r = source.R;
            var g = source.G;
            var b = source.B;
            var max = Math.Max(Math.Max(r, g), b);

            // Black has no defined hue or saturation and would divide by zero below, so it maps to
            // the all-zero colour.
            if (max == 0)
            {
                return default(HsbColor);
            }

            // Brightness is the largest channel over 255 and saturation the spread over the
            // largest channel: R 255, G 128, B 0 give brightness 1, saturation 1 and hue (128 - 0)
            // / 255 * 60, about 30.1 degrees.
            var brightness = (float)max / byte.MaxValue;
            var min = Math.Min(Math.Min(r, g), b);
            var sub = max - min;
            var saturation = sub / (float)max;
            float hue = 0.0f;
            // The hue sector follows from which channel is largest, offset by 0, 120 or 240
            // degrees. When red is largest and blue exceeds green the value is negative, about -30
            // for R 255, G 0, B 128, and is handed to the constructor's WrapAround as is.
            if (max == r)
            {
                hue = sub > 0 ? (g - b) / (float)sub * 60.0f : 0.0f;
            }
            else if (max == g)
            {
                hue = sub > 0 ? (b - r) / (float)sub * 60.0f + 120.0f : 0.0f;
            }
            else if (max == b)
            {
                hue = sub > 0 ? (r - g) / (float)sub * 60.0f + 240.0f : 0.0f;
            }

            return new HsbColor(hue, saturation, brightness);
        }

        /// <summary>
        /// このインスタンスに指定したオブジェクトが等しいかどうかを調べます。
        /// </summary>
        /// <param name="obj">調べるオブジェクト。</param>
        /// <returns>オブジェクトが現在のインスタンスと等しければ True、等しくなければ False を返します。</returns>
        public override bool Equals(object obj)
        {
            return obj is HsbColor && ((HsbColor)obj) == this;
        }

        /// <summary>
        /// このインスタンスのハッシュ値を返します。
        /// </summary>
        /// <returns>ハッシュコード。</returns>
        public override int GetHashCode()
        {
            // Sums the components and truncates: hue 120, saturation 0.5 and brightness 1 give
            // 121.
            return (int)((hue + saturation + brightness) % int.MaxValue);
        }

        /// <summary>
        /// <see cref="System.Object"/> クラスの文字列表現を返します。
        /// </summary>
        /// <returns>文字列表現。</returns>
        public override string ToString()
        {
            return string.Format(null, "{{Hue:{0}, Saturation:{1}, Brightness:{2}}}", this.hue, this.saturation, this.brightness);
        }

        /// <summary>
        /// 同一の型で同一のインスタンスを変数が参照しているかどうかを示します。
        /// </summary>
        /// <param name="other">同一の型で比較する変数。</param>
        /// <returns>同一であれば True、無関係な参照なら False。</returns>
        public bool Equals(HsbColor other)
        {
            return other == this;
        }

        /// <summary>
        /// 色相彩度明度空間の色情報から赤緑青空間に変換した値を
        /// <see cref="Rgba32Color"/> 構造体の新しいインスタンスとして初期化します。
        /// </summary>
        /// <returns>変換した値。</returns>
        public Rgba32Color ToRgba()
        {
            var baseColor = this.brightness;

            // Zero saturation skips the sector math and gives a grey with every channel equal to
            // brightness.
            if (Math.Abs(this.saturation) > float.Epsilon)
            {
                // i is the 60-degree sector and f the position inside it; p is the low level, q
                // falls and t rises across the sector. For hue 30, saturation 1, brightness 1: i
                // 0, f 0.5, p 0, t 0.5, giving red 1, green 0.5, blue 0.
                var i = (int)Math.Floor(this.hue / 60.0f);
                var f = this.hue / 60.0f - i;
                var p = baseColor * (1.0f - this.saturation);
                var q = baseColor * (1.0f - this.saturation * f);
                var t = baseColor * (1.0f - this.saturation * (1.0f - f));

                // A sector outside 0 to 5 matches no case and ends in the grey return below.
                switch (i)
                {
                    case 0: return Rgba32Color.FromRgb(baseColor, t, p);
                    case 1: return Rgba32Color.FromRgb(q, baseColor, p);
                    case 2: return Rgba32Color.FromRgb(p, baseColor, t);
                    case 3: return Rgba32Color.FromRgb(p, q, baseColor);
                    case 4: return Rgba32Color.FromRgb(t, p, baseColor);
                    case 5: return Rgba32Color.FromRgb(baseColor, p, q);
                }
            }

            return Rgba32Color.FromRgb(baseColor, baseColor, baseColor);
        }
    }

    /// <summary>
    /// 2点を結ぶ線分を構成する座標の列挙を生成する処理を行います。
    /// </summary>
    public static class LinePlotter
    {
        /// <summary>
        /// 指定された start と end にある点を Bresenham のライン アルゴリズムを使用して結ぶ座標列挙を取得して、
        /// 指定されたコレクションに座標値を追加します。
        /// </summary>
        /// <param name="output">座標列挙を格納するコレクション。</param>
        /// <param name="startPoint">2D 座標 (x,y) で線分の始点を指定します。</param>
        /// <param name="endPoint">2D 座標 (x,y) で線分の終点を指定します。</param>
        public static void Draw(IList<Vector2I> output, Vector2I startPoint, Vector2I endPoint)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }

            int numOfLoop = 0;
            Vector2I changeStep = Vector2I.Zero;
            int errorCorrect = 0;
            int errorCorrectNotLoopAxis = 0;
            int errorReview = 0;
            Vector2I reviewStep = Vector2I.Zero;

            Vector2I distance = endPoint - startPoint;
            int distanceX = Math.Abs(distance.X);
            int distanceY = Math.Abs(distance.Y);

            int stepDirectionX = Math.Sign(distance.X);
            int stepDirectionY = Math.Sign(distance.Y);

            // The axis with the larger distance is stepped on every iteration and the other only
            // when the error term says so; equal distances pick X.
            if (distanceX >= distanceY)
            {
                numOfLoop = distanceX;
                changeStep.X = stepDirectionX;
                errorCorrect = distanceX;
                // Starting the error at half the long distance centres the minor-axis steps along
                // the segment instead of delaying them to its end.
                errorReview = errorCorrect >> 1;
                errorCorrectNotLoopAxis = distanceY;
                reviewStep.Y = stepDirectionY;
            }
            else
            {
                numOfLoop = distanceY;
                changeStep.Y = stepDirectionY;
                errorCorrect = distanceY;
                errorReview = errorCorrect >> 1;
                errorCorrectNotLoopAxis = distanceX;
                reviewStep.X = stepDirectionX;
            }

            var v = startPoint;
            // numOfLoop counts down to 0 inclusive, so the long distance plus one points are added
            // and both endpoints appear; equal start and end add one point. From (0,0) to (4,2)
            // the points are (0,0), (1,1), (2,1), (3,2), (4,2).
            while (numOfLoop >= 0)
            {
                output.Add(v);

                // Each step adds the short distance; once the sum reaches the long distance, the
                // minor axis moves one step and the error drops by the long distance.
                errorReview += errorCorrectNotLoopAxis;
                if (errorReview >= errorCorrect)
                {
                    errorReview -= errorCorrect;
                    v += (reviewStep);
                }

                v += (changeStep);
                numOfLoop--;
            }
        }
    }
}
