using System;
using System.Text;
using PelneVan.Core;

namespace PelneVan.Media {
	/// <summary>
	/// Represents RGBA color.
	/// </summary>
	public struct Rgba32Color : IEquatable<Rgba32Color>, IRgba32Color, IEquatable<IRgba32Color> {
		/// <summary>
		/// The int is packed with R in bits 24–31, G in 16–23, B in 8–15 and A in 0–7. Colours with
		/// R of 128 or more are therefore negative ints.
		/// </summary>
		private Int32 rgba;

		/// <summary>
		/// Initializes a new instance of the <see cref="Rgba32Color"/> struct. Initialized by RGBA int32.
		/// </summary>
		/// <param name="rgba">The RGBA.</param>
		public Rgba32Color(int rgba) {
			this.rgba = rgba;
		}

		/// <summary>
		/// Gets size in bytes of value.
		/// </summary>
		public static int Size {
			get {
				// This matches the single Int32 field.
				return 4;
			}
		}

		/// <summary>
		/// Gets or sets value of red component.
		/// </summary>
		/// <value>Value of red component.</value>
		public byte R {
			get {
				return GetRgbaR(this.rgba);
			}
			set {
				SetRgbaR(ref this.rgba, value);
			}
		}

		/// <summary>
		/// Gets or sets value of green component.
		/// </summary>
		/// <value>Value of green component.</value>
		public byte G {
			get {
				return GetRgbaG(this.rgba);
			}
			set {
				SetRgbaG(ref this.rgba, value);
			}
		}

		/// <summary>
		/// Gets or sets value of blue component.
		/// </summary>
		/// <value>Value of blue component.</value>
		public byte B {
			get {
				return GetRgbaB(this.rgba);
			}
			set {
				SetRgbaB(ref this.rgba, value);
			}
		}

		/// <summary>
		/// Gets or sets value of alpha component.
		/// </summary>
		/// <value>Value of alpha component.</value>
		public byte A {
			get {
				return GetRgbaA(this.rgba);
			}
			set {
				SetRgbaA(ref this.rgba, value);
			}
		}

		/// <summary>
		/// Gets or sets value of red value in range between 0 and 1.
		/// </summary>
		/// <value>Value of red component.</value>
		public double ValueR {
			get {
				// The component is read back as a fraction; for example, R 128 gives about 0.502.
				return this.R / 255d;
			}
			set {
				this.R = RgbaHelper.MakeComponent(value);
			}
		}

		/// <summary>
		/// Gets or sets value of green value in range between 0 and 1.
		/// </summary>
		/// <value>Value of green component.</value>
		public double ValueG {
			get {
				return this.G / 255d;
			}
			set {
				this.G = RgbaHelper.MakeComponent(value);
			}
		}

		/// <summary>
		/// Gets or sets value of blue value in range between 0 and 1.
		/// </summary>
		/// <value>Value of blue component.</value>
		public double ValueB {
			get {
				return this.B / 255d;
			}
			set {
				this.B = RgbaHelper.MakeComponent(value);
			}
		}

		/// <summary>
		/// Gets or sets value of alpha value in range between 0 and 1.
		/// </summary>
		/// <value>Value of alpha component.</value>
		public double ValueA {
			get {
				return this.A / 255d;
			}
			set {
				this.A = RgbaHelper.MakeComponent(value);
			}
		}

		/// <summary>
		/// Gets or sets value as RGBA Int32.
		/// </summary>
		/// <value>Value as RGBA Int32.</value>
		public int Rgba {
			get {
				return this.rgba;
			}
			set {
				this.rgba = value;
			}
		}

		/// <summary>
		/// Gets or sets value as ARGB Int32.
		/// </summary>
		/// <value>Value as ARGB Int32.</value>
		public int Argb {
			get {
				// The unsigned shift moves R, G and B down one byte without copying the sign bit
				// into the top byte, which A then fills. Example: Rgba bits FF000080 (R 255, A
				// 128) give Argb bits 80FF0000.
				return (this.A << 24) | (int)((uint)this.rgba >> 8);
			}
			set {
				// The value is reordered component by component, so Argb and Rgba round-trip.
				this.rgba = MakeRgba(GetArgbR(value), GetArgbG(value), GetArgbB(value), GetArgbA(value));
			}
		}

		/// <summary>
		/// Determines whether the specified values are equal.
		/// </summary>
		/// <param name="lhs">Left-hand side.</param>
		/// <param name="rhs">Right-hand side.</param>
		/// <returns>True if the specified values are equal; otherwise false.</returns>
		public static bool operator ==(IRgba32Color lhs, Rgba32Color rhs) {
			// null cannot convert to the struct, so this is a reference comparison and does not
			// re-enter this operator. Comparing components lets any IRgba32Color implementation
			// with the same four bytes count as equal.
			if (lhs == null)
				return false;

			return (lhs.R == rhs.R) && (lhs.G == rhs.G) && (lhs.B == rhs.B) && (lhs.A == rhs.A);
		}

		/// <summary>
		/// Determines whether the specified values are not equal.
		/// </summary>
		/// <param name="lhs">Left-hand side.</param>
		/// <param name="rhs">Right-hand side.</param>
		/// <returns>True if the specified values are not equal; otherwise false.</returns>
		public static bool operator !=(IRgba32Color lhs, Rgba32Color rhs) {
			return !(lhs == rhs);
		}

		/// <summary>
		/// Determines whether the specified values are equal.
		/// </summary>
		/// <param name="lhs">Left-hand side.</param>
		/// <param name="rhs">Right-hand side.</param>
		/// <returns>True if the specified values are equal; otherwise false.</returns>
		public static bool operator ==(Rgba32Color lhs, IRgba32Color rhs) {
			// The same null rule applies as in the mirrored operator above.
			if (rhs == null)
				return false;

			return (lhs.R == rhs.R) && (lhs.G == rhs.G) && (lhs.B == rhs.B) && (lhs.A == rhs.A);
		}

		/// <summary>
		/// Determines whether the specified values are not equal.
		/// </summary>
		/// <param name="lhs">Left-hand side.</param>
		/// <param name="rhs">Right-hand side.</param>
		/// <returns>True if the specified values are not equal; otherwise false.</returns>
		public static bool operator !=(Rgba32Color lhs, IRgba32Color rhs) {
			return !(lhs == rhs);
		}

		/// <summary>
		/// Determines whether the specified values are equal.
		/// </summary>
		/// <param name="lhs">Left-hand side.</param>
		/// <param name="rhs">Right-hand side.</param>
		/// <returns>True if the specified values are equal; otherwise false.</returns>
		public static bool operator ==(Rgba32Color lhs, Rgba32Color rhs) {
			// Comparing the packed ints is the same as comparing all four components.
			return lhs.rgba == rhs.rgba;
		}

		/// <summary>
		/// Determines whether the specified values are not equal.
		/// </summary>
		/// <param name="lhs">Left-hand side.</param>
		/// <param name="rhs">Right-hand side.</param>
		/// <returns>True if the specified values are not equal; otherwise false.</returns>
		public static bool operator !=(Rgba32Color lhs, Rgba32Color rhs) {
			return !(lhs == rhs);
		}

		/// <summary>
		/// Convert Int32 value as struct representing RGBA color.
		/// </summary>
		/// <param name="rgba">The value to convert.</param>
		/// <returns>Instance of Rgba32Color with values from RGBA</returns>
		public static explicit operator Rgba32Color(int rgba) {
			return new Rgba32Color(rgba);
		}

		/// <summary>
		/// Convert struct value as Int32 representing RGBA color.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>Instance of Int32 created by RGBA.</returns>
		public static explicit operator int(Rgba32Color value) {
			return value.rgba;
		}

		/// <summary>
		/// Make ARGB value from color components.
		/// </summary>
		/// <param name="a">Alpha component.</param>
		/// <param name="r">Red component.</param>
		/// <param name="g">Green component.</param>
		/// <param name="b">Blue component.</param>
		/// <returns>Value of ARGB.</returns>
		public static int MakeArgb(byte a, byte r, byte g, byte b) {
			// The bytes are widened to int before shifting, so an a of 128 or more gives a
			// negative result.
			return (a << 24) | (r << 16) | (g << 8) | b;
		}

		/// <summary>
		/// Make RGBA value from color components.
		/// </summary>
		/// <param name="r">Red component.</param>
		/// <param name="g">Green component.</param>
		/// <param name="b">Blue component.</param>
		/// <param name="a">Alpha component.</param>
		/// <returns>Value of RGBA.</returns>
		public static int MakeRgba(byte r, byte g, byte b, byte a) {
			// An r of 128 or more gives a negative result, matching the packed layout of the rgba
			// field.
			return (r << 24) | (g << 16) | (b << 8) | a;
		}

		/// <summary>
		/// Make RGBA value from byte array.
		/// </summary>
		/// <param name="rgba">Array of byte representing RGBA values.</param>
		/// <param name="index">Index of array.</param>
		/// <returns>Value of RGBA.</returns>
		public static int MakeRgba(byte[] rgba, int index) {
			if (rgba == null)
				throw new ArgumentNullException("rgba");

			// Arrays shorter than 4 throw ArgumentException before the index is checked.
			if (rgba.Length < 4)
				throw new ArgumentException("Invalid data length.", "rgba");

			// index must leave four bytes. For an array of length 8, the valid range is 0 to 4.
			if (index < 0 || (index + 4) > rgba.Length)
				throw new ArgumentOutOfRangeException("index");

			return MakeRgba(rgba[index], rgba[index + 1], rgba[index + 2], rgba[index + 3]);
		}

		/// <summary>
		/// Gets red component form ARGB.
		/// </summary>
		/// <param name="argb">The ARGB to extract component from.</param>
		/// <returns>Value of red component.</returns>
		public static byte GetArgbR(int argb) {
			return (byte)((argb >> 16) & 0xff);
		}

		/// <summary>
		/// Gets green component form ARGB.
		/// </summary>
		/// <param name="argb">The ARGB to extract component from.</param>
		/// <returns>Value of green component.</returns>
		public static byte GetArgbG(int argb) {
			return (byte)((argb >> 8) & 0xff);
		}

		/// <summary>
		/// Gets blue component form ARGB.
		/// </summary>
		/// <param name="argb">The ARGB to extract component from.</param>
		/// <returns>Value of blue component.</returns>
		public static byte GetArgbB(int argb) {
			return (byte)((argb) & 0xff);
		}

		/// <summary>
		/// Gets alfa component form ARGB.
		/// </summary>
		/// <param name="argb">The ARGB to extract component from.</param>
		/// <returns>Value of alfa component.</returns>
		public static byte GetArgbA(int argb) {
			return (byte)((argb >> 24) & 0xff);
		}


		/// <summary>
		/// Gets red component form RGBA.
		/// </summary>
		/// <param name="rgba">The RGBA to extract component from.</param>
		/// <returns>Value of red component.</returns>
		public static byte GetRgbaR(int rgba) {
			// The arithmetic shift copies the sign bit into the upper bits; masking with 0xff
			// keeps only the component.
			return (byte)((rgba >> 24) & 0xff);
		}

		/// <summary>
		/// Gets green component form RGBA.
		/// </summary>
		/// <param name="rgba">The RGBA to extract component from.</param>
		/// <returns>Value of green component.</returns>
		public static byte GetRgbaG(int rgba) {
			return (byte)((rgba >> 16) & 0xff);
		}

		/// <summary>
		/// Gets blue component form RGBA.
		/// </summary>
		/// <param name="rgba">The RGBA to extract component from.</param>
		/// <returns>Value of blue component.</returns>
		public static byte GetRgbaB(int rgba) {
			return (byte)((rgba >> 8) & 0xff);
		}

		/// <summary>
		/// Gets alfa component form RGBA.
		/// </summary>
		/// <param name="rgba">The RGBA to extract component from.</param>
		/// <returns>Value of alfa component.</returns>
		public static byte GetRgbaA(int rgba) {
			return (byte)((rgba) & 0xff);
		}

		/// <summary>
		/// Sets value of red component as cut in RGBA.
		/// </summary>
		/// <param name="rgba">The value to set componented in.</param>
		/// <param name="value">The value to apply to value.</param>
		public static void SetRgbaR(ref int rgba, byte value) {
			const int mask = 0xffffff;
			// The mask keeps the lower three bytes and clears the top one, so the old red bits do
			// not OR with the new ones.
			rgba = (rgba & mask) | (value << 24);
		}

		/// <summary>
		/// Sets value of green component as cut in RGBA.
		/// </summary>
		/// <param name="rgba">The value to set componented in.</param>
		/// <param name="value">The value to apply to value.</param>
		public static void SetRgbaG(ref int rgba, byte value) {
			// The mask must zero bits 16–23 and keep every other bit; otherwise the old green bits
			// would OR with the new value.
			const int mask = -16711681;
			rgba = (rgba & mask) | (value << 16);
		}

		/// <summary>
		/// Sets value of blue component as cut in RGBA.
		/// </summary>
		/// <param name="rgba">The value to set componented in.</param>
		/// <param name="value">The value to apply to value.</param>
		public static void SetRgbaB(ref int rgba, byte value) {
			// The same rule applies here for bits 8–15.
			const int mask = -65281;
			rgba = (rgba & mask) | (value << 8);
		}

		/// <summary>
		/// Sets value of alfa component as cut in RGBA.
		/// </summary>
		/// <param name="rgba">The value to set componented in.</param>
		/// <param name="value">The value to apply to value.</param>
		public static void SetRgbaA(ref int rgba, byte value) {
			// The same rule applies here for bits 0–7.
			const int mask = -256;
			rgba = (rgba & mask) | value;
		}

		/// <summary>
		/// Creates a new instance of the Rgba32Color from RGBA.
		/// </summary>
		/// <param name="r">Value of red.</param>
		/// <param name="g">Value of green.</param>
		/// <param name="b">Value of blue.</param>
		/// <param name="a">Value of alpha.</param>
		/// <returns>Instance of <see cref="Rgba32Color">Rgba32Color</see>.</returns>
		public static Rgba32Color FromRgba(byte r, byte g, byte b, byte a) {
			return new Rgba32Color(MakeRgba(r, g, b, a));
		}

		/// <summary>
		/// Creates a new instance of the Rgba32Color from RGBA.
		/// </summary>
		/// <param name="r">Value of red.</param>
		/// <param name="g">Value of green.</param>
		/// <param name="b">Value of blue.</param>
		/// <param name="a">Value of alpha.</param>
		/// <returns>Instance of <see cref="Rgba32Color">Rgba32Color</see>.</returns>
		public static Rgba32Color FromRgba(double r, double g, double b, double a) {
			return new Rgba32Color(MakeRgba(RgbaHelper.MakeComponent(r), RgbaHelper.MakeComponent(g), RgbaHelper.MakeComponent(b), RgbaHelper.MakeComponent(a)));
		}

		/// <summary>
		/// Creates a new instance of the Rgba32Color from byte array.
		/// </summary>
		/// <param name="rgba">The byte array representing RGBA.</param>
		/// <param name="index">Index of array.</param>
		/// <returns>Instance of <see cref="Rgba32Color">Rgba32Color</see></returns>
		/// <exception cref="ArgumentNullException">Thrown when RGBA is null.</exception>
		/// <exception cref="ArgumentException">Thrown when length of array is invalid.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Thrown when index is invalid.</exception>
		public static Rgba32Color FromRgba(byte[] rgba, int index) {
			return new Rgba32Color(MakeRgba(rgba, index));
		}

		/// <summary>
		/// Creates a new instance of the Rgba32Color from RGBA.
		/// </summary>
		/// <param name="baseColor">The color to apply in RGB values.</param>
		/// <param name="a">Value of alpha</param>
		/// <returns>Instance of <see cref="Rgba32Color">Rgba32Color</see>.</returns>
		public static Rgba32Color FromRgba(Rgba32Color baseColor, byte a) {
			return new Rgba32Color(MakeRgba(baseColor.R, baseColor.G, baseColor.B, a));
		}

		/// <summary>
		/// Creates a new instance of the Rgba32Color from RGBA.
		/// </summary>
		/// <param name="baseColor">The color to apply in RGB values.</param>
		/// <param name="a">Value of alpha</param>
		/// <returns>Instance of <see cref="Rgba32Color">Rgba32Color</see>.</returns>
		public static Rgba32Color FromRgba(Rgba32Color baseColor, double a) {
			return new Rgba32Color(MakeRgba(baseColor.R, baseColor.G, baseColor.B, RgbaHelper.MakeComponent(a)));
		}

		/// <summary>
		/// Creates a new instance of the Rgba32Color from RGBA.
		/// </summary>
		/// <param name="rgba">Value of RGBA Int32.</param>
		/// <returns>Instance of <see cref="Rgba32Color">Rgba32Color</see>.</returns>
		public static Rgba32Color FromRgb(int rgba) {
			// R, G and B are taken from an RGBA int, and whatever alpha it held is replaced with
			// 255.
			return new Rgba32Color(MakeRgba(GetRgbaR(rgba), GetRgbaG(rgba), GetRgbaB(rgba), 255));
		}

		/// <summary>
		/// Creates a new instance of the Rgba32Color from RGBA.
		/// </summary>
		/// <param name="r">Value of red.</param>
		/// <param name="g">Value of green.</param>
		/// <param name="b">Value of blue.</param>
		/// <returns>Instance of <see cref="Rgba32Color">Rgba32Color</see>.</returns>
		public static Rgba32Color FromRgb(byte r, byte g, byte b) {
			return new Rgba32Color(MakeRgba(r, g, b, 255));
		}

		/// <summary>
		/// Creates a new instance of the Rgba32Color from RGBA.
		/// </summary>
		/// <param name="r">Value of red.</param>
		/// <param name="g">Value of green.</param>
		/// <param name="b">Value of blue.</param>
		/// <returns>Instance of <see cref="Rgba32Color">Rgba32Color</see>.</returns>
		public static Rgba32Color FromRgb(double r, double g, double b) {
			return new Rgba32Color(MakeRgba(RgbaHelper.MakeComponent(r), RgbaHelper.MakeComponent(g), RgbaHelper.MakeComponent(b), 255));
		}

		/// <summary>
		/// Creates a new instance of the Rgba32Color from RGBA.
		/// </summary>
		/// <param name="baseColor">The base color to convert to RGB.</param>
		/// <returns>Instance of <see cref="Rgba32Color">Rgba32Color</see>.</returns>
		public static Rgba32Color FromRgb(Rgba32Color baseColor) {
			return new Rgba32Color(MakeRgba(baseColor.R, baseColor.G, baseColor.B, 255));
		}

		/// <summary>
		/// Alpha is dropped. The result is '#' followed by red, green and blue, each in the form
		/// Serializer.Encode gives for "X2".
		/// </summary>
		public static string EncodeHexRgb(Rgba32Color value) {
			string hexRed = PelneVan.Core.Serializer.Encode(value.R, "X2");
			string hexGreen = PelneVan.Core.Serializer.Encode(value.G, "X2");
			string hexBlue = PelneVan.Core.Serializer.Encode(value.B, "X2");

			return '#' + hexRed + hexGreen + hexBlue;

		}

		public static Rgba32Color DecodeHexRgb(string source) {
			// Null, empty, too-short or '#'-less input gives Transparent instead of throwing. Only
			// the first seven characters are read, so "#FF8000FF" decodes like "#FF8000", and the
			// result's alpha is always 255.
			if (string.IsNullOrEmpty(source))
				return Rgba32Colors.Transparent;

			if (source.Length < 7 || source[0] != '#')
				return Rgba32Colors.Transparent;

			byte red = (byte)PelneVan.Core.Serializer.DecodeHex(source.Substring(1, 2));
			byte green = (byte)PelneVan.Core.Serializer.DecodeHex(source.Substring(3, 2));
			byte blue = (byte)PelneVan.Core.Serializer.DecodeHex(source.Substring(5, 2));

			return FromRgb(red, green, blue);
		}

		/// <summary>
		/// Indicates whether this instance and a specified object are equal.
		/// </summary>
		/// <param name="obj">The object to compare with the current instance.</param>
		/// <returns>
		/// Value of <c>true</c> if <paramref name="obj"/> and this instance have the same value; otherwise <c>false</c>.
		/// </returns>
		public override bool Equals(object obj) {
			// Only a boxed Rgba32Color matches here. Other IRgba32Color implementations are
			// compared through Equals(IRgba32Color).
			return obj is Rgba32Color && (Rgba32Color)obj == this;
		}

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		/// <returns>
		/// A 32-bit signed integer hash code.
		/// </returns>
		public override int GetHashCode() {
			// The packed int is the hash, so equal colours always hash equal.
			return this.rgba;
		}

		/// <summary>
		/// Returns the hexadecimal RGBA representation of this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String">String</see> containing the components in RGBA order.
		/// </returns>
		public override string ToString() {
			// The result is eight hex digits in RGBA order using invariant culture; for example, R
			// 255, G 0, B 128, A 255 gives "FF0080FF".
			var valueBuilder = new StringBuilder(8);
			this.WriteTo(valueBuilder);

			return valueBuilder.ToString();
		}

		/// <summary>
		/// Indicates whether the current object is equal to another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this object.</param>
		/// <returns>
		/// Value of <c>true</c> if the current object is equal to the <paramref name="other"/> parameter; otherwise, <c>false</c>.
		/// </returns>
		public bool Equals(IRgba32Color other) {
			return other == this;
		}

		/// <summary>
		/// Indicates whether the current object is equal to another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this object.</param>
		/// <returns>
		/// Value of <c>true</c> if the current object is equal to the <paramref name="other"/> parameter; otherwise, <c>false</c>.
		/// </returns>
		public bool Equals(Rgba32Color other) {
			return other == this;
		}

		/// <summary>
		/// Get all component values in RGBA order an new instance of byte array.
		/// </summary>
		/// <returns>Byte array of size 4. Array contains in order RGBA.</returns>
		public byte[] GetComponents() {
			// Each call returns a new array, in the same RGBA order that MakeRgba(byte[], int)
			// reads, so the two round-trip.
			return new byte[] {
				this.R,
				this.G,
				this.B,
				this.A,
			};
		}

		/// <summary>
		/// Writes all component values in RGBA order into strings builder.
		/// </summary>
		/// <param name="output">String builder to write into.</param>
		public void WriteTo(StringBuilder output) {
			if (output == null)
				throw new ArgumentNullException("output");

			// X2 pads to two digits, so each component takes exactly two characters. Text is
			// appended, and earlier builder content is kept.
			output.Append(this.R.ToString("X2", System.Globalization.NumberFormatInfo.InvariantInfo));
			output.Append(this.G.ToString("X2", System.Globalization.NumberFormatInfo.InvariantInfo));
			output.Append(this.B.ToString("X2", System.Globalization.NumberFormatInfo.InvariantInfo));
			output.Append(this.A.ToString("X2", System.Globalization.NumberFormatInfo.InvariantInfo));
		}
	}
}
