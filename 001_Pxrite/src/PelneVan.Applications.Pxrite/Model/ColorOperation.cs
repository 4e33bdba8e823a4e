/*
 * A macro operation tagged with the palette and the colour index it edits, with the old and new
 * colours stored alongside for callers; the constructor rejects a null palette.
 */
using System;
using PelneVan.Media;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.Model {
public class ColorOperation : MacroOperation {
	public ColorOperation(ColorPalette palette, byte index) {
		if (palette == null) {
			throw new ArgumentNullException("palette");
		}
		this.palette = palette;
		this.index = index;
	}

	public ColorPalette Palette {
		get { return this.palette; }
	}

	public byte Index {
		get { return this.index; }
	}

	public Rgba32Color OldValue { get; set; }

	public Rgba32Color NewValue { get; set; }

	private readonly ColorPalette palette;
	private readonly byte index;
}
}
