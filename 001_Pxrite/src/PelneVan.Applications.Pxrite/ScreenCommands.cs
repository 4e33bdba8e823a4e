/*
 * Implements the screen image commands over the current project's focused screen: combine, flip
 * horizontally or vertically, and rotate 90° either way. Each public method takes execute. With
 * false it only reports whether an undoable operation can be built, which fits a command's
 * can-execute check. With true it also runs that operation through the workspace history under a
 * localized label. Flip and rotate share private helpers that pick the label from the mode and act
 * on the screen's selected-or-focused sprites, while combining gathers its own sprite list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelneVan.Applications.Pxrite.Model;

namespace PelneVan.Applications.Pxrite
{
	public static class ScreenCommands
	{
		#region プロパティ

		/// <summary>画像を結合します。</summary>
		public static bool CombineImages(bool execute)
		{
			Project project = Workspace.Instance.CurrentProject;
			if (project == null) {
				return false;
			}

			Screen screen = project.FocusedScreen;
			if (screen == null) {
				return false;
			}

			// Copied into a list so that the focused sprite, or the overlapping sprites, can be
			// appended without touching the screen's selection.
			List<Sprite> sprites = screen.SelectedSprites.ToList();
			if (sprites.Count == 0) {
				Sprite focusedSprite = screen.FocusedSprite;
				if (focusedSprite == null) {
					return false;
				}

				// With nothing selected, the focused sprite's bounds pick the set: every sprite on
				// the screen whose rectangle intersects those bounds is combined.
				Media.Rect2I bounds = new Media.Rect2I(focusedSprite.Location, focusedSprite.Size);
				sprites.AddRange(screen.Sprites.Where(x => new Media.Rect2I(x.Location, x.Size).Intersects(bounds)));
			} else {
				sprites.Add(screen.FocusedSprite);
			}

			// A null operation means nothing can be combined, so the command reports itself
			// unavailable and nothing is added to the history.
			Operations.UndoableOperation operation = ScreenOperations.CombineImages(project, screen, sprites, DateTime.Now);
			if (operation == null) {
				return false;
			}

			if (execute) {
				Workspace.Instance.History.Execute(UITexts.CombineImages, operation);
			}
			return true;
		}

		/// <summary>画像を左右反転します。</summary>
		public static bool FlipImagesHorizontal(bool execute)
		{
			return FlipImages(execute, FlipMode.Horizontal);
		}

		/// <summary>画像を上下反転します。</summary>
		public static bool FlipImagesVertical(bool execute)
		{
			return FlipImages(execute, FlipMode.Vertical);
		}

		/// <summary>画像を右に90°回転します。</summary>
		public static bool RotateImagesClockwise(bool execute)
		{
			return RotateImages(execute, ImageRotateMode.Clockwise);
		}

		/// <summary>画像を左に90°回転します。</summary>
		public static bool RotateImagesCounterclockwise(bool execute)
		{
			return RotateImages(execute, ImageRotateMode.Counterclockwise);
		}
		#endregion

		#region ビジネスロジック

		private static String GetLabel(FlipMode mode)
		{
			switch (mode) {
			case FlipMode.Horizontal: return UITexts.FlipHorizontal;
			case FlipMode.Vertical: return UITexts.FlipVertical;
			}
			// Any mode outside the two cases falls back to the horizontal label; the rotate
			// overload below does the same with the clockwise label.
			return UITexts.FlipHorizontal;
		}

		private static String GetLabel(ImageRotateMode mode)
		{
			switch (mode) {
			case ImageRotateMode.Clockwise: return UITexts.RotateClockwise;
			case ImageRotateMode.Counterclockwise: return UITexts.RotateCounterclockwise;
			}
			return UITexts.RotateClockwise;
		}

		private static bool FlipImages(bool execute, FlipMode mode)
		{
			Project project = Workspace.Instance.CurrentProject;
			if (project == null) {
				return false;
			}

			Screen screen = project.FocusedScreen;
			if (screen == null) {
				return false;
			}

			Operations.UndoableOperation operation = ScreenOperations.FlipImages(screen, screen.SelectedOrFocusedSprites, mode, DateTime.Now);
			if (operation == null) {
				return false;
			}

			if (execute) {
				Workspace.Instance.History.Execute(GetLabel(mode), operation);
			}
			return true;
		}

		private static bool RotateImages(bool execute, ImageRotateMode mode)
		{
			Project project = Workspace.Instance.CurrentProject;
			if (project == null) {
				return false;
			}

			Screen screen = project.FocusedScreen;
			if (screen == null) {
				return false;
			}

			Operations.UndoableOperation operation = ScreenOperations.RotateImages(project, screen, screen.SelectedOrFocusedSprites, mode, DateTime.Now);
			if (operation == null) {
				return false;
			}

			if (execute) {
				Workspace.Instance.History.Execute(GetLabel(mode), operation);
			}
			return true;
		}
		#endregion

	}
}
