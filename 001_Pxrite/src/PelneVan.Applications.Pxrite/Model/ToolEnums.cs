using System;

namespace PelneVan.Applications.Pxrite.Model
{
	/// <summary>
	/// Identifies a drawing tool.
	/// </summary>
	public enum ToolCode {
		/// <summary>
		/// Unspecified is the zero default. The rest are numbered in declaration order, so
		/// inserting a member renumbers those after it.
		/// </summary>
		Unspecified = 0,
		SpritePicker,
		Pencil,
		Line,
		Rectangle,
		Fill,
		RegionRectangle,
		RegionFill,
		PixelMove,
	}

	/// <summary>
	/// Specifies what a tool works on.
	/// </summary>
	[Flags]
	public enum ToolTargets {
		Sprite = 1,
		Palette = 2,
		Bitmap = 4,
		Region = 8,
	}

	/// <summary>
	/// Identifies the operation that a tool has completed.
	/// </summary>
	public enum ToolOperationCode {
		None = 0,
		Pencil,
		Line,
		Rectangle,
		Fill,
		MovePixels,
		AddRegion,
		RemoveRegion,
		IntersectRegion,
		MoveSprites,
		MoveFrames,
	}
}
