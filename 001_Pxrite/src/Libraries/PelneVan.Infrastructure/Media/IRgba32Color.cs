namespace PelneVan.Media {
	/// <summary>
	/// Represents RGBA color.
	/// </summary>
	public interface IRgba32Color {
		/// <summary>
		/// Each component is a full byte, 0 to 255; A carries alpha.
		/// </summary>
		byte R { get; set; }
		byte G { get; set; }
		byte B { get; set; }
		byte A { get; set; }
	}
}
