/*
 * A WPF control that edits one Color dependency property through five bars (red, green, blue,
 * saturation, brightness), a hex text value and copy/paste buttons. Every change to Color raises
 * PropertyChanged for all names in DependentPropertyNames, so the bound gradient stops, cursor
 * positions, text values and cursor colour refresh together. Slide attaches mouse handlers to each
 * bar with an index from 0 to 4. Indices 0–2 are handled by SetRgb and indices 3–4 by SetHsb, and
 * each method ignores indices it does not own. When a left-button drag ends, or on a wheel step,
 * the bound ViewModel.ColorPicker receives DoSetColor with the colour from before the edit.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;
using System.IO;
using PelneVan.Applications.Pxrite.ViewModel;
using PelneVan.Core;
using PelneVan.Media;
using PelneVan.Media.Wpf;
using Clipboard = System.Windows.Clipboard;
using Path = System.IO.Path;

namespace PelneVan.Applications.Pxrite
{
	public partial class ColorPicker : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Defaults to black. Any change to this property, whether from a binding, a bar or
		/// ColorText, goes through OnColorChanged.
		/// </summary>
		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ColorPicker), new UIPropertyMetadata(Colors.Black, ColorPicker.OnColorChanged));

		/// <summary>
		/// These strings must match the public property names exactly, or bindings to a renamed or
		/// newly added derived property will not refresh when Color changes.
		/// </summary>
		private static readonly string[] DependentPropertyNames = new string[]
		{
			"Color",
			"ColorText",
			"RGradientStop1",
			"RGradientStop2",
			"GGradientStop1",
			"GGradientStop2",
			"BGradientStop1",
			"BGradientStop2",
			"SGradientStop1",
			"SGradientStop2",
			"VGradientStop1",
			"VGradientStop2",
			"CursorColor",
			"RCursorX",
			"GCursorX",
			"BCursorX",
			"SCursorX",
			"VCursorX",
			"RText",
			"GText",
			"BText",
			"SText",
			"VText"
		};

		public ColorPicker()
		{
			this.InitializeComponent();
			// The button contents are set here from paths under the workspace resource directory
			// only once the control has loaded.
			this.Loaded += delegate(object sender, RoutedEventArgs e)
			{
				this.copyColorButton.Content = Path.Combine(Workspace.Instance.UserData.ResourceDirectory, "Copy.png");
				this.pasteColorButton.Content = Path.Combine(Workspace.Instance.UserData.ResourceDirectory, "Paste.png");
			};
			// The index passed to Slide chooses the channel: 0 = R, 1 = G, 2 = B, 3 = saturation,
			// 4 = brightness. GetRgb/SetRgb and GetHsb/SetHsb use the same numbering.
			this.Slide(this.rBar, 0);
			this.Slide(this.gBar, 1);
			this.Slide(this.bBar, 2);
			this.Slide(this.sBar, 3);
			this.Slide(this.vBar, 4);
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public int BarWidth
		{
			get;
			set;
		}

		public Color Color
		{
			get
			{
				return (Color)base.GetValue(ColorPicker.ColorProperty);
			}
			set
			{
				base.SetValue(ColorPicker.ColorProperty, value);
			}
		}

		/// <summary>
		/// Getting returns the current colour as hex RGB. Setting goes through Color, so all
		/// dependent properties are notified.
		/// </summary>
		public string ColorText
		{
			get
			{
				return Rgba32Color.EncodeHexRgb(this.Color.ToRgba32());
			}
			set
			{
				this.Color = Rgba32Color.DecodeHexRgb(value).ToWpfColor();
			}
		}

		/// <summary>
		/// Each bar's gradient runs from 0 to 255 in its own channel while the other two channels
		/// keep their current values.
		/// </summary>
		public Color RGradientStop1
		{
			get
			{
				return Color.FromRgb(0, this.Color.G, this.Color.B);
			}
		}

		public Color RGradientStop2
		{
			get
			{
				return Color.FromRgb(255, this.Color.G, this.Color.B);
			}
		}

		public Color GGradientStop1
		{
			get
			{
				return Color.FromRgb(this.Color.R, 0, this.Color.B);
			}
		}

		public Color GGradientStop2
		{
			get
			{
				return Color.FromRgb(this.Color.R, 255, this.Color.B);
			}
		}

		public Color BGradientStop1
		{
			get
			{
				return Color.FromRgb(this.Color.R, this.Color.G, 0);
			}
		}

		public Color BGradientStop2
		{
			get
			{
				return Color.FromRgb(this.Color.R, this.Color.G, 255);
			}
		}

		/// <summary>
		/// The saturation and brightness bars vary one HSB component from 0 to 1 and hold the
		/// current hue and the other component.
		/// </summary>
		public Color SGradientStop1
		{
			get
			{
				HsbColor hsb = this.Hsb;
				return new HsbColor(hsb.Hue, 0f, hsb.Brightness).ToRgba().ToWpfColor();
			}
		}

		public Color SGradientStop2
		{
			get
			{
				HsbColor hsb = this.Hsb;
				return new HsbColor(hsb.Hue, 1f, hsb.Brightness).ToRgba().ToWpfColor();
			}
		}

		public Color VGradientStop1
		{
			get
			{
				HsbColor hsb = this.Hsb;
				return new HsbColor(hsb.Hue, hsb.Saturation, 0f).ToRgba().ToWpfColor();
			}
		}

		public Color VGradientStop2
		{
			get
			{
				HsbColor hsb = this.Hsb;
				return new HsbColor(hsb.Hue, hsb.Saturation, 1f).ToRgba().ToWpfColor();
			}
		}

		public Color CursorColor
		{
			get
			{
				byte gray = RgbaHelper.Grayscale(this.Color.R, this.Color.G, this.Color.B);
				// Chooses a contrasting cursor: a grayscale of 127 gives white and 128 gives
				// black.
				if (gray <= 127)
				{
					return Colors.White;
				}
				return Colors.Black;
			}
		}

		/// <summary>
		/// Maps 0–255 onto a 0–159 cursor offset, e.g. R = 128 gives 128/255×159 ≈ 79.8, which
		/// rounds to 80.
		/// </summary>
		public int RCursorX
		{
			get
			{
				return (int)Math.Round(this.Color.R / 255.0 * 159.0);
			}
		}

		public int GCursorX
		{
			get
			{
				return (int)Math.Round(this.Color.G / 255.0 * 159.0);
			}
		}

		public int BCursorX
		{
			get
			{
				return (int)Math.Round(this.Color.B / 255.0 * 159.0);
			}
		}

		/// <summary>
		/// Maps 0–1 onto 0–159. Math.Round rounds halves to even, so saturation 0.5 gives 79.5 and
		/// then 80.
		/// </summary>
		public int SCursorX
		{
			get
			{
				return (int)Math.Round(this.Hsb.Saturation * 159f);
			}
		}

		public int VCursorX
		{
			get
			{
				return (int)Math.Round(this.Hsb.Brightness * 159f);
			}
		}

		public string RText
		{
			get
			{
				return Serializer.Encode(this.Color.R);
			}
		}

		public string GText
		{
			get
			{
				return Serializer.Encode(this.Color.G);
			}
		}

		public string BText
		{
			get
			{
				return Serializer.Encode(this.Color.B);
			}
		}

		/// <summary>
		/// Shown as a whole percentage, e.g. saturation 0.456 gives 45.6, which displays as 46.
		/// </summary>
		public string SText
		{
			get
			{
				return Serializer.Encode((int)Math.Round(this.Hsb.Saturation * 100f));
			}
		}

		public string VText
		{
			get
			{
				return Serializer.Encode((int)Math.Round(this.Hsb.Brightness * 100f));
			}
		}

		/// <summary>
		/// Recomputed from Color on every access; nothing is cached between the getters that call
		/// it.
		/// </summary>
		private HsbColor Hsb
		{
			get
			{
				return HsbColor.FromRgb<Rgba32Color>(this.Color.ToRgba32());
			}
		}

		/// <summary>
		/// Raises one notification per listed name, so a single colour change fires all of them in
		/// turn.
		/// </summary>
		private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ColorPicker colorPicker = d as ColorPicker;
			foreach (string name in ColorPicker.DependentPropertyNames)
			{
				colorPicker.OnPropertyChanged(new PropertyChangedEventArgs(name));
			}
		}

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Returns false for indices 3 and 4, which lets the wheel handler skip the RGB step on the
		/// HSB bars.
		/// </summary>
		private bool GetRgb(int index, out byte value)
		{
			switch (index)
			{
			case 0:
				value = this.Color.R;
				return true;
			case 1:
				value = this.Color.G;
				return true;
			case 2:
				value = this.Color.B;
				return true;
			default:
				value = 0;
				return false;
			}
		}

		/// <summary>
		/// Indices outside 0–2 leave Color unchanged, so Slide can call SetRgb and SetHsb one after
		/// the other for any bar.
		/// </summary>
		private void SetRgb(int index, byte value)
		{
			Color color = this.Color;
			switch (index)
			{
			case 0:
				this.Color = Color.FromRgb(value, color.G, color.B);
				break;
			case 1:
				this.Color = Color.FromRgb(color.R, value, color.B);
				break;
			case 2:
				this.Color = Color.FromRgb(color.R, color.G, value);
				break;
			}
		}

		private bool GetHsb(int index, out float value)
		{
			switch (index)
			{
			case 3:
				value = this.Hsb.Saturation;
				return true;
			case 4:
				value = this.Hsb.Brightness;
				return true;
			default:
				value = 0f;
				return false;
			}
		}

		private void SetHsb(int index, float value)
		{
			HsbColor hsb = this.Hsb;
			switch (index)
			{
			case 3:
				this.Color = new HsbColor(hsb.Hue, value, hsb.Brightness).ToRgba().ToWpfColor();
				break;
			case 4:
				this.Color = new HsbColor(hsb.Hue, hsb.Saturation, value).ToRgba().ToWpfColor();
				break;
			}
		}

		/// <summary>
		/// captured and lastColor are captured per bar by the handlers below. They hold drag state
		/// and the colour from before the edit.
		/// </summary>
		private void Slide(Rectangle target, int index)
		{
			bool captured = false;
			Color lastColor = default(Color);
			target.MouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
			{
				// Records the pre-drag colour, then applies the click position. For example, x =
				// 80 on a bar 160 wide gives a ratio of 0.5; the RGB value is clamped to 127.5 and
				// truncated to 127.
				if (!captured)
				{
					lastColor = this.Color;
					Point position = e.GetPosition(target);
					double ratio = position.X / target.ActualWidth;
					this.SetRgb(index, (byte)MathHelper.Clamp(ratio * 255.0, 0.0, 255.0));
					this.SetHsb(index, (float)ratio);
					captured = true;
					// Capturing the mouse keeps MouseMove and MouseUp on this bar even when the
					// pointer leaves it.
					target.CaptureMouse();
				}
			};
			target.MouseMove += delegate(object sender, MouseEventArgs e)
			{
				if (captured)
				{
					Point position = e.GetPosition(target);
					double ratio = position.X / target.ActualWidth;
					this.SetRgb(index, (byte)MathHelper.Clamp(ratio * 255.0, 0.0, 255.0));
					this.SetHsb(index, (float)ratio);
				}
			};
			// A left release applies the final position and reports the pre-drag colour to the
			// view model. A right release restores that colour. Any release ends the drag.
			target.MouseUp += delegate(object sender, MouseButtonEventArgs e)
			{
				if (captured)
				{
					Point position = e.GetPosition(target);
					double ratio = position.X / target.ActualWidth;
					switch (e.ChangedButton)
					{
					case MouseButton.Left:
					{
						this.SetRgb(index, (byte)MathHelper.Clamp(ratio * 255.0, 0.0, 255.0));
						this.SetHsb(index, (float)ratio);
						ViewModel.ColorPicker colorPicker = this.DataContext as ViewModel.ColorPicker;
						if (colorPicker != null)
						{
							colorPicker.DoSetColor(lastColor.ToRgba32());
						}
						break;
					}
					case MouseButton.Right:
						this.Color = lastColor;
						break;
					}
					captured = false;
					target.ReleaseMouseCapture();
				}
			};
			target.MouseWheel += delegate(object sender, MouseWheelEventArgs e)
			{
				// Ignored while a drag is in progress. One notch gives delta ±1: RGB steps by 1
				// within 0–255, and HSB steps by one percent. For example, brightness 0.503 rounds
				// to 50, then 51, then 0.51.
				if (!captured)
				{
					lastColor = this.Color;
					int delta = e.Delta / Mouse.MouseWheelDeltaForOneLine;
					byte rgbValue;
					if (this.GetRgb(index, out rgbValue))
					{
						this.SetRgb(index, (byte)MathHelper.Clamp(rgbValue + delta, 0, 255));
					}
					float hsbValue;
					if (this.GetHsb(index, out hsbValue))
					{
						this.SetHsb(index, ((int)Math.Round(hsbValue * 100f) + delta) / 100f);
					}
					ViewModel.ColorPicker colorPicker = this.DataContext as ViewModel.ColorPicker;
					if (colorPicker != null)
					{
						colorPicker.DoSetColor(lastColor.ToRgba32());
					}
				}
			};
		}

		private void colorRectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			ViewModel.ColorPicker colorPicker = this.DataContext as ViewModel.ColorPicker;
			// Only in palette-edit mode does clicking the swatch push the view model's colour into
			// the toolbox colour.
			if (colorPicker != null && colorPicker.IsPaletteEditMode)
			{
				Workspace.Instance.Toolbox.Color = colorPicker.Color.ToRgba32();
			}
		}

		private void colorRectangle_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			// One wheel notch gives ±1. The value is cast to byte before it is subtracted from
			// ColorIndex, and this happens only in palette-edit mode.
			int delta = e.Delta / Mouse.MouseWheelDeltaForOneLine;
			ViewModel.ColorPicker colorPicker = this.DataContext as ViewModel.ColorPicker;
			if (colorPicker != null && colorPicker.IsPaletteEditMode)
			{
				colorPicker.ColorIndex -= (byte)delta;
			}
		}

		private void copyColorButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// A clipboard failure raised as COMException is swallowed, so the click then does
				// nothing.
				Clipboard.SetText(this.ColorText);
			}
			catch (COMException)
			{
			}
		}

		private void pasteColorButton_Click(object sender, RoutedEventArgs e)
		{
			string text;
			try
			{
				text = Clipboard.GetText();
			}
			catch (COMException)
			{
				return;
			}
			// A decoded value equal to Rgba32Colors.Transparent is rejected, which leaves Color
			// unchanged.
			Rgba32Color color = Rgba32Color.DecodeHexRgb(text);
			if (color == Rgba32Colors.Transparent)
			{
				return;
			}
			this.Color = color.ToWpfColor();
		}
	}
}
