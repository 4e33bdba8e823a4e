/*
 * Holds one byte per palette index, mapping each index to another byte value; all entries start at
 * zero.
 */
namespace PelneVan.Applications.Pxrite.Model {
public class ColorIndexMap {
	public ColorIndexMap() {
		map = new byte[ColorPalette.ColorCount];
	}

	public int EntryCount {
		get { return map.Length; }
	}

	public byte this[byte index] {
		get { return this.map[index]; }
		set { this.map[index] = value; }
	}

	private readonly byte[] map;
}
}
