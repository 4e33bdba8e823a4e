namespace PelneVan.Media {


	/// <summary>
	/// Defines a set of predefined colors in RGBA representation on Int32.
	/// </summary>
	public static class Rgba32Colors {
		/// <summary>
		/// Represents a transparent instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Transparent { get { return new Rgba32Color(0); } }

		/// <summary>
		/// Represents black color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Black { get { return new Rgba32Color(0xff); } }

		/// <summary>
		/// Represents navy color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Navy { get { return new Rgba32Color(0x000080ff); } }

		/// <summary>
		/// Represents dark blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkBlue { get { return new Rgba32Color(0x00008bff); } }

		/// <summary>
		/// Represents medium blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color MediumBlue { get { return new Rgba32Color(0x0000cdff); } }

		/// <summary>
		/// Represents blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Blue { get { return new Rgba32Color(0x0000ffff); } }

		/// <summary>
		/// Represents dark green color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkGreen { get { return new Rgba32Color(0x006400ff); } }

		/// <summary>
		/// Represents green color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Green { get { return new Rgba32Color(0x008000ff); } }

		/// <summary>
		/// Represents teal color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Teal { get { return new Rgba32Color(0x008080ff); } }

		/// <summary>
		/// Represents dark cyan color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkCyan { get { return new Rgba32Color(0x008b8bff); } }

		/// <summary>
		/// Represents deep sky blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DeepSkyBlue { get { return new Rgba32Color(0x00bfffff); } }

		/// <summary>
		/// Represents dark turquoise color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkTurquoise { get { return new Rgba32Color(0x00ced1ff); } }

		/// <summary>
		/// Represents medium spring green color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color MediumSpringGreen { get { return new Rgba32Color(0x00fa9aff); } }

		/// <summary>
		/// Represents lime color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Lime { get { return new Rgba32Color(0x00ff00ff); } }

		/// <summary>
		/// Represents spring green color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color SpringGreen { get { return new Rgba32Color(0x00ff7fff); } }

		/// <summary>
		/// Represents aqua color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Aqua { get { return new Rgba32Color(0x00ffffff); } }

		/// <summary>
		/// Represents cyan color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Cyan { get { return new Rgba32Color(0x00ffffff); } }

		/// <summary>
		/// Represents midnight blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color MidnightBlue { get { return new Rgba32Color(0x191970ff); } }

		/// <summary>
		/// Represents dodger blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DodgerBlue { get { return new Rgba32Color(0x1e90ffff); } }

		/// <summary>
		/// Represents light sea green color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LightSeaGreen { get { return new Rgba32Color(0x20b2aaff); } }

		/// <summary>
		/// Represents forest green color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color ForestGreen { get { return new Rgba32Color(0x228b22ff); } }

		/// <summary>
		/// Represents sea green color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color SeaGreen { get { return new Rgba32Color(0x2e8b57ff); } }

		/// <summary>
		/// Represents dark slate gray color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkSlateGray { get { return new Rgba32Color(0x2f4f4fff); } }

		/// <summary>
		/// Represents lime green color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LimeGreen { get { return new Rgba32Color(0x32cd32ff); } }

		/// <summary>
		/// Represents medium sea green color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color MediumSeaGreen { get { return new Rgba32Color(0x3cb371ff); } }

		/// <summary>
		/// Represents turquoise color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Turquoise { get { return new Rgba32Color(0x40e0d0ff); } }

		/// <summary>
		/// Represents royal blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color RoyalBlue { get { return new Rgba32Color(0x4169e1ff); } }

		/// <summary>
		/// Represents steel blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color SteelBlue { get { return new Rgba32Color(0x4682b4ff); } }

		/// <summary>
		/// Represents dark slate blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkSlateBlue { get { return new Rgba32Color(0x483d8bff); } }

		/// <summary>
		/// Represents medium turquoise color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color MediumTurquoise { get { return new Rgba32Color(0x48d1ccff); } }

		/// <summary>
		/// Represents indigo color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Indigo { get { return new Rgba32Color(0x4b0082ff); } }

		/// <summary>
		/// Represents dark olive green color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkOliveGreen { get { return new Rgba32Color(0x556b2fff); } }

		/// <summary>
		/// Represents cadet blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color CadetBlue { get { return new Rgba32Color(0x5f9ea0ff); } }

		/// <summary>
		/// Represents cornflower blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color CornflowerBlue { get { return new Rgba32Color(0x6495edff); } }

		/// <summary>
		/// Represents medium aquamarine color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color MediumAquamarine { get { return new Rgba32Color(0x66cdaaff); } }

		/// <summary>
		/// Represents dim gray color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DimGray { get { return new Rgba32Color(0x696969ff); } }

		/// <summary>
		/// Represents slate blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color SlateBlue { get { return new Rgba32Color(0x6a5acdff); } }

		/// <summary>
		/// Represents olive drab color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color OliveDrab { get { return new Rgba32Color(0x6b8e23ff); } }

		/// <summary>
		/// Represents slate gray color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color SlateGray { get { return new Rgba32Color(0x708090ff); } }

		/// <summary>
		/// Represents light slate gray color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LightSlateGray { get { return new Rgba32Color(0x778899ff); } }

		/// <summary>
		/// Represents medium slate blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color MediumSlateBlue { get { return new Rgba32Color(0x7b68eeff); } }

		/// <summary>
		/// Represents lawn green color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LawnGreen { get { return new Rgba32Color(0x7cfc00ff); } }

		/// <summary>
		/// Represents chartreuse color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Chartreuse { get { return new Rgba32Color(0x7fff00ff); } }

		/// <summary>
		/// Represents aquamarine color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Aquamarine { get { return new Rgba32Color(0x7fffd4ff); } }

		/// <summary>
		/// Represents maroon color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Maroon { get { return new Rgba32Color(unchecked((int)0x800000ff)); } }

		/// <summary>
		/// Represents purple color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Purple { get { return new Rgba32Color(unchecked((int)0x800080ff)); } }

		/// <summary>
		/// Represents olive color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Olive { get { return new Rgba32Color(unchecked((int)0x808000ff)); } }

		/// <summary>
		/// Represents gray color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Gray { get { return new Rgba32Color(unchecked((int)0x808080ff)); } }

		/// <summary>
		/// Represents sky blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color SkyBlue { get { return new Rgba32Color(unchecked((int)0x87ceebff)); } }

		/// <summary>
		/// Represents light sky blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LightSkyBlue { get { return new Rgba32Color(unchecked((int)0x87cefaff)); } }

		/// <summary>
		/// Represents blue violet color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color BlueViolet { get { return new Rgba32Color(unchecked((int)0x8a2be2ff)); } }

		/// <summary>
		/// Represents dark red color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkRed { get { return new Rgba32Color(unchecked((int)0x8b0000ff)); } }

		/// <summary>
		/// Represents dark magenta color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkMagenta { get { return new Rgba32Color(unchecked((int)0x8b008bff)); } }

		/// <summary>
		/// Represents saddle brown color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color SaddleBrown { get { return new Rgba32Color(unchecked((int)0x8b4513ff)); } }

		/// <summary>
		/// Represents dark sea green color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkSeaGreen { get { return new Rgba32Color(unchecked((int)0x8fbc8fff)); } }

		/// <summary>
		/// Represents light green color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LightGreen { get { return new Rgba32Color(unchecked((int)0x90ee90ff)); } }

		/// <summary>
		/// Represents medium purple color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color MediumPurple { get { return new Rgba32Color(unchecked((int)0x9370dbff)); } }

		/// <summary>
		/// Represents dark violet color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkViolet { get { return new Rgba32Color(unchecked((int)0x9400d3ff)); } }

		/// <summary>
		/// Represents pale green color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color PaleGreen { get { return new Rgba32Color(unchecked((int)0x98fb98ff)); } }

		/// <summary>
		/// Represents dark orchid color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkOrchid { get { return new Rgba32Color(unchecked((int)0x9932ccff)); } }

		/// <summary>
		/// Represents yellow green color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color YellowGreen { get { return new Rgba32Color(unchecked((int)0x9acd32ff)); } }

		/// <summary>
		/// Represents sienna color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Sienna { get { return new Rgba32Color(unchecked((int)0xa0522dff)); } }

		/// <summary>
		/// Represents brown color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Brown { get { return new Rgba32Color(unchecked((int)0xa52a2aff)); } }

		/// <summary>
		/// Represents dark gray color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkGray { get { return new Rgba32Color(unchecked((int)0xa9a9a9ff)); } }

		/// <summary>
		/// Represents light blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LightBlue { get { return new Rgba32Color(unchecked((int)0xadd8e6ff)); } }

		/// <summary>
		/// Represents green yellow color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color GreenYellow { get { return new Rgba32Color(unchecked((int)0xadff2fff)); } }

		/// <summary>
		/// Represents pale turquoise color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color PaleTurquoise { get { return new Rgba32Color(unchecked((int)0xafeeeeff)); } }

		/// <summary>
		/// Represents light steel blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LightSteelBlue { get { return new Rgba32Color(unchecked((int)0xb0c4deff)); } }

		/// <summary>
		/// Represents powder blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color PowderBlue { get { return new Rgba32Color(unchecked((int)0xb0e0e6ff)); } }

		/// <summary>
		/// Represents fire brick color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color FireBrick { get { return new Rgba32Color(unchecked((int)0xb22222ff)); } }

		/// <summary>
		/// Represents dark goldenrod color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkGoldenrod { get { return new Rgba32Color(unchecked((int)0xb8860bff)); } }

		/// <summary>
		/// Represents medium orchid color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color MediumOrchid { get { return new Rgba32Color(unchecked((int)0xba55d3ff)); } }

		/// <summary>
		/// Represents rosy brown color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color RosyBrown { get { return new Rgba32Color(unchecked((int)0xbc8f8fff)); } }

		/// <summary>
		/// Represents dark khaki color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkKhaki { get { return new Rgba32Color(unchecked((int)0xbdb76bff)); } }

		/// <summary>
		/// Represents silver color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Silver { get { return new Rgba32Color(unchecked((int)0xc0c0c0ff)); } }

		/// <summary>
		/// Represents medium violet red color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color MediumVioletRed { get { return new Rgba32Color(unchecked((int)0xc71585ff)); } }

		/// <summary>
		/// Represents indian red color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color IndianRed { get { return new Rgba32Color(unchecked((int)0xcd5c5cff)); } }

		/// <summary>
		/// Represents peru color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Peru { get { return new Rgba32Color(unchecked((int)0xcd853fff)); } }

		/// <summary>
		/// Represents chocolate color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Chocolate { get { return new Rgba32Color(unchecked((int)0xd2691eff)); } }

		/// <summary>
		/// Represents tan color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Tan { get { return new Rgba32Color(unchecked((int)0xd2b48cff)); } }

		/// <summary>
		/// Represents light gray color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LightGray { get { return new Rgba32Color(unchecked((int)0xd3d3d3ff)); } }

		/// <summary>
		/// Represents thistle color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Thistle { get { return new Rgba32Color(unchecked((int)0xd8bfd8ff)); } }

		/// <summary>
		/// Represents orchid color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Orchid { get { return new Rgba32Color(unchecked((int)0xda70d6ff)); } }

		/// <summary>
		/// Represents goldenrod color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Goldenrod { get { return new Rgba32Color(unchecked((int)0xdaa520ff)); } }

		/// <summary>
		/// Represents pale violet red color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color PaleVioletRed { get { return new Rgba32Color(unchecked((int)0xdb7093ff)); } }

		/// <summary>
		/// Represents crimson color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Crimson { get { return new Rgba32Color(unchecked((int)0xdc143cff)); } }

		/// <summary>
		/// Represents gainsboro color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Gainsboro { get { return new Rgba32Color(unchecked((int)0xdcdcdcff)); } }

		/// <summary>
		/// Represents plum color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Plum { get { return new Rgba32Color(unchecked((int)0xdda0ddff)); } }

		/// <summary>
		/// Represents burlywood color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color BurlyWood { get { return new Rgba32Color(unchecked((int)0xdeb887ff)); } }

		/// <summary>
		/// Represents light cyan color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LightCyan { get { return new Rgba32Color(unchecked((int)0xe0ffffff)); } }

		/// <summary>
		/// Represents lavender color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Lavender { get { return new Rgba32Color(unchecked((int)0xe6e6faff)); } }

		/// <summary>
		/// Represents dark salmon color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkSalmon { get { return new Rgba32Color(unchecked((int)0xe9967aff)); } }

		/// <summary>
		/// Represents violet color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Violet { get { return new Rgba32Color(unchecked((int)0xee82eeff)); } }

		/// <summary>
		/// Represents pale goldenrod color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color PaleGoldenrod { get { return new Rgba32Color(unchecked((int)0xeee8aaff)); } }

		/// <summary>
		/// Represents light coral color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LightCoral { get { return new Rgba32Color(unchecked((int)0xf08080ff)); } }

		/// <summary>
		/// Represents khaki color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Khaki { get { return new Rgba32Color(unchecked((int)0xf0e68cff)); } }

		/// <summary>
		/// Represents alice blue color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color AliceBlue { get { return new Rgba32Color(unchecked((int)0xf0f8ffff)); } }

		/// <summary>
		/// Represents honeydew color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Honeydew { get { return new Rgba32Color(unchecked((int)0xf0fff0ff)); } }

		/// <summary>
		/// Represents azure color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Azure { get { return new Rgba32Color(unchecked((int)0xf0ffffff)); } }

		/// <summary>
		/// Represents sandy brown color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color SandyBrown { get { return new Rgba32Color(unchecked((int)0xf4a460ff)); } }

		/// <summary>
		/// Represents wheat color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Wheat { get { return new Rgba32Color(unchecked((int)0xf5deb3ff)); } }

		/// <summary>
		/// Represents beige color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Beige { get { return new Rgba32Color(unchecked((int)0xf5f5dcff)); } }

		/// <summary>
		/// Represents white smoke color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color WhiteSmoke { get { return new Rgba32Color(unchecked((int)0xf5f5f5ff)); } }

		/// <summary>
		/// Represents mint cream color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color MintCream { get { return new Rgba32Color(unchecked((int)0xf5fffaff)); } }

		/// <summary>
		/// Represents ghost white color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color GhostWhite { get { return new Rgba32Color(unchecked((int)0xf8f8ffff)); } }

		/// <summary>
		/// Represents salmon color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Salmon { get { return new Rgba32Color(unchecked((int)0xfa8072ff)); } }

		/// <summary>
		/// Represents antique white color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color AntiqueWhite { get { return new Rgba32Color(unchecked((int)0xfaebd7ff)); } }

		/// <summary>
		/// Represents linen color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Linen { get { return new Rgba32Color(unchecked((int)0xfaf0e6ff)); } }

		/// <summary>
		/// Represents light goldenrod yellow color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LightGoldenrodYellow { get { return new Rgba32Color(unchecked((int)0xfafad2ff)); } }

		/// <summary>
		/// Represents old lace color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color OldLace { get { return new Rgba32Color(unchecked((int)0xfdf5e6ff)); } }

		/// <summary>
		/// Represents red color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Red { get { return new Rgba32Color(unchecked((int)0xff0000ff)); } }

		/// <summary>
		/// Represents fuchsia color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Fuchsia { get { return new Rgba32Color(unchecked((int)0xff00ffff)); } }

		/// <summary>
		/// Represents magenta color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Magenta { get { return new Rgba32Color(unchecked((int)0xff00ffff)); } }

		/// <summary>
		/// Represents deep pink color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DeepPink { get { return new Rgba32Color(unchecked((int)0xff1493ff)); } }

		/// <summary>
		/// Represents orange red color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color OrangeRed { get { return new Rgba32Color(unchecked((int)0xff4500ff)); } }

		/// <summary>
		/// Represents tomato color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Tomato { get { return new Rgba32Color(unchecked((int)0xff6347ff)); } }

		/// <summary>
		/// Represents hot pink color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color HotPink { get { return new Rgba32Color(unchecked((int)0xff69b4ff)); } }

		/// <summary>
		/// Represents coral color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Coral { get { return new Rgba32Color(unchecked((int)0xff7f50ff)); } }

		/// <summary>
		/// Represents dark orange color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color DarkOrange { get { return new Rgba32Color(unchecked((int)0xff8c00ff)); } }

		/// <summary>
		/// Represents light salmon color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LightSalmon { get { return new Rgba32Color(unchecked((int)0xffa07aff)); } }

		/// <summary>
		/// Represents orange color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Orange { get { return new Rgba32Color(unchecked((int)0xffa500ff)); } }

		/// <summary>
		/// Represents light pink color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LightPink { get { return new Rgba32Color(unchecked((int)0xffb6c1ff)); } }

		/// <summary>
		/// Represents pink color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Pink { get { return new Rgba32Color(unchecked((int)0xffc0cbff)); } }

		/// <summary>
		/// Represents gold color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Gold { get { return new Rgba32Color(unchecked((int)0xffd700ff)); } }

		/// <summary>
		/// Represents peach puff color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color PeachPuff { get { return new Rgba32Color(unchecked((int)0xffdab9ff)); } }

		/// <summary>
		/// Represents navajo white color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color NavajoWhite { get { return new Rgba32Color(unchecked((int)0xffdeadff)); } }

		/// <summary>
		/// Represents moccasin color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Moccasin { get { return new Rgba32Color(unchecked((int)0xffe4b5ff)); } }

		/// <summary>
		/// Represents bisque color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Bisque { get { return new Rgba32Color(unchecked((int)0xffe4c4ff)); } }

		/// <summary>
		/// Represents misty rose color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color MistyRose { get { return new Rgba32Color(unchecked((int)0xffe4e1ff)); } }

		/// <summary>
		/// Represents blanched almond color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color BlanchedAlmond { get { return new Rgba32Color(unchecked((int)0xffebcdff)); } }

		/// <summary>
		/// Represents papaya whip color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color PapayaWhip { get { return new Rgba32Color(unchecked((int)0xffefd5ff)); } }

		/// <summary>
		/// Represents lavender blush color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LavenderBlush { get { return new Rgba32Color(unchecked((int)0xfff0f5ff)); } }

		/// <summary>
		/// Represents sea shell color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color SeaShell { get { return new Rgba32Color(unchecked((int)0xfff5eeff)); } }

		/// <summary>
		/// Represents cornsilk color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Cornsilk { get { return new Rgba32Color(unchecked((int)0xfff8dcff)); } }

		/// <summary>
		/// Represents lemon chiffon color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LemonChiffon { get { return new Rgba32Color(unchecked((int)0xfffacdff)); } }

		/// <summary>
		/// Represents floral white color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color FloralWhite { get { return new Rgba32Color(unchecked((int)0xfffaf0ff)); } }

		/// <summary>
		/// Represents snow color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Snow { get { return new Rgba32Color(unchecked((int)0xfffafaff)); } }

		/// <summary>
		/// Represents yellow color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Yellow { get { return new Rgba32Color(unchecked((int)0xffff00ff)); } }

		/// <summary>
		/// Represents light yellow color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color LightYellow { get { return new Rgba32Color(unchecked((int)0xffffe0ff)); } }

		/// <summary>
		/// Represents ivory color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color Ivory { get { return new Rgba32Color(unchecked((int)0xfffff0ff)); } }

		/// <summary>
		/// Represents white color instance of the Rgba32Color structure.
		/// </summary>
		public static Rgba32Color White { get { return new Rgba32Color(unchecked((int)0xffffffff)); } }

	}
}
