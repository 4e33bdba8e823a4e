using System.Collections.Generic;
using System.Linq;

using PelneVan.Media;

namespace PelneVan.Applications.Pxrite.Model
{
	/// <summary>
	/// Provides members for interacting with an <see cref="IScreenObject"/>.
	/// </summary>
	public static class ScreenObjectHelper
	{
		/// <summary>
		/// Gets the bounds of the sprites.
		/// </summary>
		/// <param name="objects"></param>
		/// <returns></returns>
		public static Rect2I GetBounds(IEnumerable<IScreenObject> objects)
		{
			// Null or empty input gives Rect2I.Zero. Otherwise the sequence is enumerated several
			// times.
			if (objects == null || !objects.Any())
			{
				return Rect2I.Zero;
			}

			var left = objects.Min(s => s.Location.X);
			var top = objects.Min(s => s.Location.Y);
			// Right and bottom are location plus size, e.g. location (2, 3) with size (4, 5) gives
			// (6, 8).
			var right = objects.Max(s => s.Location.X + s.Size.X);
			var bottom = objects.Max(s => s.Location.Y + s.Size.Y);

			return Rect2I.CreateBounds(new Vector2I(left, top), new Vector2I(right, bottom));
		}
	}
}
