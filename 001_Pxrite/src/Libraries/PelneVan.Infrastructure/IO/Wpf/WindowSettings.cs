/*
 * Carries a window's position and size between a WPF window and a string profile. Save copies the
 * window's restore bounds into X, Y, SizeX and SizeY, Write stores them under keys prefixed by
 * Label, Read loads them back, and Restore applies them to a window. The usual order is Save then
 * Write when closing, and Read then Restore when opening. Restore changes the window only after
 * Save has run or Read found values for both X and Y.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using PelneVan.Collections;
using PelneVan.Core;
using PelneVan.IO;

namespace PelneVan.IO.Wpf
{
    /// <summary>
    /// WPF ウィンドウの位置とサイズを表します。
    /// </summary>
    /// <remarks>
    /// <para><c>example.Save(System.Windows.Window);</c> でウィンドウの位置とサイズを取得します。</para>
    /// <para><c>example.Restore(System.Windows.Window);</c> でウィンドウの位置とサイズを復元します。</para>
    /// </remarks>
    public class WindowSettings
    {
        /// <summary>
        /// WindowSettings クラスを初期化します。
        /// </summary>
        /// <param name="label">このインスタンスの識別子。ゼロ長以外で有効な文字列でなければなりません。</param>
        public WindowSettings(string label)
        {
            if (label == null)
            {
                throw new ArgumentNullException("label");
            }

            if (label.Length == 0)
            {
                throw new ArgumentException("Value must be a non-empty string.", "label");
            }

            // Label prefixes every profile key, so Main gives Main.X, Main.Y, Main.SizeX and
            // Main.SizeY; windows need distinct labels to keep separate entries.
            this.Label = label;
        }

        /// <summary>
        /// このインスタンスの識別子を取得します。
        /// </summary>
        public string Label { get; private set; }

        /// <summary>
        /// このインスタンスが有効な値を含んでいるかどうかを取得します。
        /// </summary>
        public bool HasSettings { get; private set; }

        /// <summary>
        /// ウィンドウの位置を取得または設定します。
        /// 座標はディスプレイを基準にした絶対座標です。
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// ウィンドウの位置を取得または設定します。
        /// 座標はディスプレイを基準にした絶対座標です。
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// ウィンドウのサイズを取得または設定します。
        /// </summary>
        public int SizeX { get; set; }

        /// <summary>
        /// ウィンドウのサイズを取得または設定します。
        /// </summary>
        public int SizeY { get; set; }

        /// <summary>
        /// プロファイルからウィンドウを復元するための情報を読み取ります。
        /// </summary>
        /// <param name="profile">対象となる IProfile。</param>
        public void Read(IProfile profile)
        {
            if (profile == null)
            {
                throw new ArgumentNullException("profile");
            }

            var x = profile[this.Label + ".X"];
            var y = profile[this.Label + ".Y"];
            var width = profile[this.Label + ".SizeX"];
            var height = profile[this.Label + ".SizeY"];

            // Only X and Y decide HasSettings; missing size values still go through
            // Serializer.DecodeInt32.
            this.HasSettings = !string.IsNullOrEmpty(x) && !string.IsNullOrEmpty(y);
            this.X = Serializer.DecodeInt32(x);
            this.Y = Serializer.DecodeInt32(y);
            this.SizeX = Serializer.DecodeInt32(width);
            this.SizeY = Serializer.DecodeInt32(height);
        }

        /// <summary>
        /// プロファイルにウィンドウを復元するため情報を書き出します。
        /// </summary>
        /// <param name="profile">対象となる IProfile。</param>
        public void Write(IProfile profile)
        {
            if (profile == null)
            {
                throw new ArgumentNullException("profile");
            }

            profile[this.Label + ".X"] = Serializer.Encode(this.X);
            profile[this.Label + ".Y"] = Serializer.Encode(this.Y);
            profile[this.Label + ".SizeX"] = Serializer.Encode(this.SizeX);
            profile[this.Label + ".SizeY"] = Serializer.Encode(this.SizeY);
        }

        /// <summary>
        /// ウィンドウの位置とサイズを復元します。
        /// </summary>
        /// <param name="window">復元先の WPF ウィンドウ。</param>
        public void Restore(Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException("window");
            }

            // Nothing is changed unless Read found X and Y or Save has run.
            if (!this.HasSettings)
            {
                return;
            }

            // A manual startup location makes WPF honour Left and Top instead of placing the
            // window itself.
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = this.X;
            window.Top = this.Y;
            window.Width = this.SizeX;
            window.Height = this.SizeY;
        }

        /// <summary>
        /// ウィンドウの位置とサイズ取得します。
        /// </summary>
        /// <param name="window">取得する WPF ウィンドウ。</param>
        public void Save(Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException("window");
            }

            // RestoreBounds gives the normal-state bounds, so a maximized or minimized window
            // saves its restored position and size; the int casts truncate any fractional part.
            var bound = window.RestoreBounds;
            this.X = (int)bound.X;
            this.Y = (int)bound.Y;
            this.SizeX = (int)bound.Width;
            this.SizeY = (int)bound.Height;
            this.HasSettings = true;
        }
    }
}
