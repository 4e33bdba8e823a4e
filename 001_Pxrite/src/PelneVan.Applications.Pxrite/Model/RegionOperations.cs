/*
 * Builds one undoable crop of a sprite's selected pixels. The selection is copied into a new image
 * and erased from the original with the palette's background index. Each sprite showing the
 * original, in every screen, gets a new sprite for the copy. All steps go into one MacroOperation
 * stamped with the given time. The original image only changes when that operation runs. Null is
 * returned when the project, sprite, region, selection or palette is missing.
 */
using System;
using System.Linq;

using PelneVan.Media;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.Model
{
	public static class RegionOperations
	{
		public static UndoableOperation Crop(Project project, Sprite sprite, DateTime now)
		{
			if (project == null)
			{
				return null;
			}
			if (sprite == null)
			{
				return null;
			}

			var image = sprite.Image;
			var region = image.Region;

			if (region == null)
			{
				return null;
			}

			var bounds = region.SelectionBounds;
			if (bounds.IsEmpty)
			{
				return null;
			}

			var location = bounds.Location;
			// The sprite's own palette takes precedence over the image's; its background index
			// fills the erased area.
			var palette = sprite.Palette ?? image.Palette;
			if (palette == null)
			{
				return null;
			}

			var croppedBitmap = image.Bitmap.Crop(region, palette.BackgroundColorIndex);
			var clonedImage = new Image(bounds.Size);
			clonedImage.Info.Uuid = Guid.NewGuid();
			clonedImage.Info.CreationTime = now;
			clonedImage.Info.ModificationTime = image.Info.ModificationTime;
			clonedImage.Info.Title = ProjectOperations.MakeCloneTitle(image.Info.Title, project.Images.Select(x => x.Info.Title));
			clonedImage.Palette = image.Palette;
			clonedImage.Bitmap.Fill(croppedBitmap);
			var operations = new MacroOperation { Time = now };

			// changes image
			operations.Append(new UndoableOperation
			{
				ExecuteMethod = () =>
				{
					image.Bitmap.Draw(region, palette.BackgroundColorIndex);
					image.Region = null;
				},
				UndoMethod = () =>
				{
					// Undo pastes the saved crop back at the selection's top-left and restores the
					// same Region object, bringing the selection back too.
					image.Bitmap.Paste(location, croppedBitmap, new Rect2I(croppedBitmap.Size));
					image.Region = region;
				},
			});
			operations.Append(MetadataOperations.SetModificationTime(image.Info, now));

			// clones and inserts image
			operations.Append(ProjectOperations.InsertItem(project.Images, project.Images.Count, clonedImage));

			// clones and inserts sprites
			foreach (var screen in project.Screens)
			{
				// Each new sprite goes right after its source, shifted by the copies already
				// inserted before it. Example: sources at 0 and 2 get copies at 0+0+1=1 and
				// 2+1+1=4.
				var headIndex = 0;
				var screenSpriteCount = 0;
				Sprite newFocusedSprite = null;

				foreach (var spriteInScreen in screen.Sprites)
				{
					if (spriteInScreen.Image == image)
					{
						var newSprite = new Sprite(clonedImage)
						{
							Location = spriteInScreen.Location + location,
							Palette = spriteInScreen.Palette,
							TransparentBackground = true,
						};

						if (spriteInScreen == sprite)
						{
							newFocusedSprite = newSprite;
						}

						operations.Append(ProjectOperations.InsertItem(screen.Sprites, headIndex + screenSpriteCount + 1, newSprite));
						screenSpriteCount++;
					}

					headIndex++;
				}

				if (screenSpriteCount > 0)
				{
					operations.Append(MetadataOperations.SetModificationTime(screen.Info, now));
					// Focus moves to the copy of the passed sprite when it is on this screen;
					// otherwise the current focus is kept.
					operations.Append(ScreenOperations.SetFocusedSprite(screen, newFocusedSprite ?? screen.FocusedSprite));
					operations.Append(ScreenOperations.SetSelectedSprites(screen, screen.SelectedSprites.ToArray()));
				}
			}

			return operations;
		}
	}
}
