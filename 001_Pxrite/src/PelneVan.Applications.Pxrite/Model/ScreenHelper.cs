using System.Linq;

using PelneVan.Media;

namespace PelneVan.Applications.Pxrite.Model
{
	/// <summary>
	/// Represents the implementation of <see cref="Screen"/> and its extensions.
	/// </summary>
	public static class ScreenHelper
	{
		/// <summary>
		/// Finds the sprite at the specified point.
		/// </summary>
		/// <param name="project"></param>
		/// <param name="point"></param>
		/// <returns></returns>
		public static Sprite PickSprite(Project project, Vector2I point)
		{
			// Returns null when there is no project or focused screen.
			if (project == null)
			{
				return null;
			}

			var screen = project.FocusedScreen;
			if (screen == null)
			{
				return null;
			}

			// Searching in reverse means the last sprite in the list that contains the point wins.
			return screen.Sprites.Reverse()
				.Where(x => x != null)
				.Where(x =>
				{
					var rect = new Rect2I(x.Location, x.Size);
					return rect.Contains(point);
				})
				.FirstOrDefault();
		}

		/// <summary>
		/// Finds the frame at the specified point.
		/// </summary>
		/// <param name="project"></param>
		/// <param name="point"></param>
		/// <returns></returns>
		public static AnimationClipFrame PickFrame(Project project, Vector2I point)
		{
			if (project == null)
			{
				return null;
			}

			var screen = project.FocusedScreen;
			if (screen == null)
			{
				return null;
			}

			return screen.Clips
				.Where(x => x != null)
				.SelectMany(x => x.Frames)
				.Where(x => x != null)
				.OrderBy(x => x.Location.Y)
				.OrderBy(x => x.Location.X)
				.Where(x =>
				{
					var rect = new Rect2I(x.Location, x.Size);
					return rect.Contains(point);
				})
				.FirstOrDefault();
		}
	}
}
