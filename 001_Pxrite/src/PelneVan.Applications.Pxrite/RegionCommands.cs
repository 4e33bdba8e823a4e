/*
 * Provides region commands for the sprite that has focus, each shaped as a query that can also run
 * itself. Each one walks from the current project to its focused screen and then to that screen's
 * focused sprite, returning false if any link is null or if no operation can be built. When
 * execute is true, the operation runs through the workspace history under a UI label.
 */
using System;
using PelneVan.Applications.Pxrite.Model;

namespace PelneVan.Applications.Pxrite
{
	public static class RegionCommands
	{
		/// <summary>
		/// A call with execute set to false reports only whether the command is available; true
		/// also runs it.
		/// </summary>
		public static bool Deselect(bool execute)
		{
			var project = Workspace.Instance.CurrentProject;
			if (project == null)
				return false;

			var screen = project.FocusedScreen;
			if (screen == null)
				return false;

			var sprite = screen.FocusedSprite;
			if (sprite == null)
				return false;

			// A null operation means the image gives nothing to deselect, so the command reports
			// that it is unavailable.
			var op = ProjectOperations.DeselectRegion(DateTime.Now, sprite.Image);
			if (op == null)
				return false;

			if (execute)
				Workspace.Instance.History.Execute(UITexts.DeselectRegion, op);

			return true;
		}

		public static bool Invert(bool execute)
		{
			var project = Workspace.Instance.CurrentProject;
			if (project == null)
				return false;

			var screen = project.FocusedScreen;
			if (screen == null)
				return false;

			var sprite = screen.FocusedSprite;
			if (sprite == null)
				return false;

			var op = ProjectOperations.InvertRegion(DateTime.Now, sprite.Image);
			if (op == null)
				return false;

			if (execute)
				Workspace.Instance.History.Execute(UITexts.InvertRegion, op);

			return true;
		}

		public static bool Crop(bool execute)
		{
			var project = Workspace.Instance.CurrentProject;
			if (project == null)
				return false;

			var screen = project.FocusedScreen;
			if (screen == null)
				return false;

			var sprite = screen.FocusedSprite;
			if (sprite == null)
				return false;

			// Unlike Deselect and Invert, Crop is built from the project and the sprite rather
			// than just the sprite's image.
			var op = RegionOperations.Crop(project, sprite, DateTime.Now);
			if (op == null)
				return false;

			if (execute)
				Workspace.Instance.History.Execute(UITexts.CropRegion, op);

			return true;
		}
	}
}
