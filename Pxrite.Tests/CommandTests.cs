/*
 * Runs the model operations behind the main window's commands against a fresh default project,
 * checking each change and its undo. Each test builds an operation from Project or one of the
 * operation helpers and passes it to the shared history's Execute, which returns true. It asserts
 * the new state, then calls Undo and asserts the earlier state, often down to the same object
 * instances. A factory with nothing to change returns null instead of an operation, and several
 * tests check that. The fields hold the default project's one screen, its focused sprite and that
 * sprite's image, so tests can compare against them.
 */
using System;
using System.Linq;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Media;
using PelneVan.Operations;
using Xunit;

namespace PelneVan.Applications.Pxrite.Tests
{
    /// <summary>The model operations that the main window's commands run through the history.</summary>
    public class CommandTests
    {
        /// <summary>
        /// Every operation in a test goes through this one history, so Undo reverts the test's
        /// latest Execute. xUnit builds a new instance per test, so no history or project carries
        /// over between tests.
        /// </summary>
        private readonly UndoableOperationHistory history = new UndoableOperationHistory();
        private readonly Project project;
        private readonly Screen screen;
        private readonly Sprite sprite;
        private readonly Image image;

        public CommandTests()
        {
            // The fixture has already run the default-screen operation through this history. One
            // Undo too many would therefore remove the whole screen, image and palette.
            this.project = Fixtures.NewProject(this.history);
            this.screen = this.project.FocusedScreen;
            this.sprite = this.screen.FocusedSprite;
            this.image = this.sprite.Image;
        }

        /// <summary>
        /// Appends a sprite to the end of the screen's list, which is the top of the z-order the
        /// tests check. The sprite shares the given image and does not go through the history, so
        /// no Undo removes it.
        /// </summary>
        private Sprite AddSprite(Image image, Vector2I location)
        {
            var result = new Sprite(image) { Location = location };
            this.screen.Sprites.Add(result);
            return result;
        }

        [Fact]
        public void DuplicateAndDeleteSprites()
        {
            // Duplicating the focused sprite gives a second sprite that reuses the same Image
            // object rather than a copy of it.
            Assert.True(this.history.Execute("duplicate", this.project.DuplicateSelectedSprites(DateTime.Now)));
            Assert.Equal(2, this.screen.Sprites.Count);
            Assert.All(this.screen.Sprites, x => Assert.Same(this.image, x.Image));
            this.history.Undo();
            Assert.Same(this.sprite, Assert.Single(this.screen.Sprites));

            Assert.True(this.history.Execute("delete", this.project.DeleteSelectedSprites(DateTime.Now)));
            Assert.Empty(this.screen.Sprites);
            // Undo of a delete puts back the same sprite object, not a rebuilt one.
            this.history.Undo();
            Assert.Same(this.sprite, Assert.Single(this.screen.Sprites));
        }

        [Fact]
        public void BackgroundAndZOrderOfTheFocusedSprite()
        {
            Assert.True(this.history.Execute("transparent", this.project.SetTransparentBackground(DateTime.Now, true)));
            Assert.True(this.sprite.TransparentBackground);
            // Asking for the value the sprite already has returns null, so nothing is built for
            // the history to record.
            Assert.Null(this.project.SetTransparentBackground(DateTime.Now, true));
            this.history.Undo();
            Assert.False(this.sprite.TransparentBackground);

            var above = this.AddSprite(this.image, new Vector2I(8, 8));
            // SelectedOrFocusedSprites is just the focused sprite here. A step of +1 moves it from
            // index 0 past above to index 1.
            Assert.True(this.history.Execute("forward", ScreenOperations.MoveZOrder(this.screen, this.screen.SelectedOrFocusedSprites, 1, DateTime.Now)));
            Assert.Equal(new[] { above, this.sprite }, this.screen.Sprites);
            this.history.Undo();
            Assert.Equal(new[] { this.sprite, above }, this.screen.Sprites);

            // a swap may reach either end of the list
            var top = this.AddSprite(this.image, new Vector2I(300, 300));
            // From [sprite, above, top], -1 swaps above at index 1 with index 0, giving [above,
            // sprite, top]. After Undo, +1 swaps it with index 2 instead.
            Assert.True(this.history.Execute("swap", ProjectOperations.SwapItem(this.screen.Sprites, above, -1)));
            Assert.Equal(new[] { above, this.sprite, top }, this.screen.Sprites);
            this.history.Undo();
            Assert.True(this.history.Execute("swap", ProjectOperations.SwapItem(this.screen.Sprites, above, 1)));
            Assert.Equal(new[] { this.sprite, top, above }, this.screen.Sprites);
            this.history.Undo();

            // sprites given out of their order go back to their places on Undo
            Assert.True(this.history.Execute("z-order", this.project.SetZOrder(DateTime.Now, new[] { top, this.sprite }, 1)));
            // From [sprite, above, top], the two given sprites leave the list, which leaves
            // [above]. They go back in at index 1 in the order they were passed, so top lands
            // before sprite.
            Assert.Equal(new[] { above, top, this.sprite }, this.screen.Sprites);
            this.history.Undo();
            // Undo has to return each sprite to its own former index, not reinsert them in the
            // order they were given.
            Assert.Equal(new[] { this.sprite, above, top }, this.screen.Sprites);
        }

        [Fact]
        public void SpritePropsFollowAndApplyTheSprite()
        {
            // Props bound to a sprite read through to it, so the title and location set after
            // binding show up in props.
            var props = new SpriteProps { Sprite = this.sprite };
            this.sprite.Info.Title = "Hero";
            this.sprite.Location = new Vector2I(7, 9);
            Assert.Equal("Hero", props.Title);
            Assert.Equal(new Vector2I(7, 9), props.Location);

            var other = this.AddSprite(this.image, Vector2I.Zero);
            // Copy carries the values props shows into a separate edit object, and SetTo writes
            // them, with the new palette, onto a different sprite.
            var edit = props.Copy();
            edit.Palette = new ColorPalette();
            edit.SetTo(other);
            Assert.Equal("Hero", other.Info.Title);
            Assert.Equal(new Vector2I(7, 9), other.Location);
            // The palette is applied by reference, so the sprite holds the very ColorPalette the
            // edit holds.
            Assert.Same(edit.Palette, other.Palette);
            Assert.True(edit.IsEqualTo(new SpriteProps { Sprite = other }));
        }

        [Fact]
        public void DeleteRefusesImagesAndPalettesInUse()
        {
            var palette = this.image.Palette;
            // The default sprite still shows the image, and the image still uses the palette, so
            // both deletes return null.
            Assert.Null(this.project.DeleteImage(DateTime.Now, this.image));
            Assert.Null(this.project.DeletePalette(DateTime.Now, palette));

            // Deleting the sprite frees the image, and deleting the image frees the palette. That
            // order is what lets each later delete build an operation.
            this.history.Execute("sprite", this.project.DeleteSelectedSprites(DateTime.Now));
            Assert.True(this.history.Execute("image", this.project.DeleteImage(DateTime.Now, this.image)));
            Assert.True(this.history.Execute("palette", this.project.DeletePalette(DateTime.Now, palette)));
            Assert.True(this.history.Execute("screen", this.project.DeleteScreen(DateTime.Now, this.screen)));
            Assert.Empty(this.project.Images);
            Assert.Empty(this.project.Palettes);
            Assert.Empty(this.project.Screens);

            // The three Undos reverse the screen, palette and image deletes in that order, and the
            // earlier sprite delete stays done.
            this.history.Undo();
            this.history.Undo();
            this.history.Undo();
            Assert.Same(this.screen, Assert.Single(this.project.Screens));
            Assert.Same(palette, Assert.Single(this.project.Palettes));
            Assert.Same(this.image, Assert.Single(this.project.Images));
        }

        [Fact]
        public void DuplicateImageAndRemoveUnusedColors()
        {
            var palette = this.image.Palette;
            palette.SetColor(9, Rgba32Colors.Red);
            palette.SetColor(10, Rgba32Colors.Blue);
            this.image.Bitmap.Draw(new Rect2I(0, 0, 2, 2), 10);

            // Removing unused colours compacts the palette and renumbers the pixels to match. Blue
            // moves from 10 to 1, and the 2-by-2 block drawn with 10 now reads 1, so it still
            // shows blue.
            Assert.True(this.history.Execute("colors", ColorPaletteOperations.RemoveUnusedColors(this.project, palette, DateTime.Now)));
            Assert.Equal(Rgba32Colors.Blue, palette.GetColor(1));
            Assert.Equal(1, this.image.Bitmap.GetPixel(Vector2I.Zero));
            // Undo restores both the pixel indices and red at 9, so the operation covers both the
            // palette and the bitmap.
            this.history.Undo();
            Assert.Equal(10, this.image.Bitmap.GetPixel(Vector2I.Zero));
            Assert.Equal(Rgba32Colors.Red, palette.GetColor(9));

            // The rectangle is x 4, y 4, 8 wide and 8 high, so (5,5) is inside it and the origin
            // is not.
            var region = new Region(this.image.Size);
            region.Add(new Rect2I(4, 4, 8, 8));
            this.image.Region = region;
            // The duplicate is made from the focused image, set just before, and is appended at
            // index 1 with its pixels and selection.
            this.project.FocusedImage = this.image;
            Assert.True(this.history.Execute("duplicate", this.project.DuplicateSelectedImages(DateTime.Now)));
            Assert.Equal(2, this.project.Images.Count);
            var copy = this.project.Images[1];
            Assert.Equal(this.image.Bitmap.CopyPixels(), copy.Bitmap.CopyPixels());
            Assert.True(copy.Region.Contains(new Vector2I(5, 5)));

            // the copy's selection is its own
            Assert.True(this.history.Execute("invert", ProjectOperations.InvertRegion(DateTime.Now, copy)));
            // Inverting the copy's region leaves the original region object as it was, so the
            // duplicate has a region of its own.
            Assert.False(copy.Region.Contains(new Vector2I(5, 5)));
            Assert.True(region.Contains(new Vector2I(5, 5)));
            Assert.False(region.Contains(Vector2I.Zero));
        }

        [Fact]
        public void RegionInvertDeselectAndCrop()
        {
            var region = new Region(this.image.Size);
            region.Add(new Rect2I(4, 4, 8, 8));
            this.image.Region = region;
            // Every pixel is 5. After the crop, a cleared pixel shows the background index and a
            // kept one still shows 5.
            this.image.Bitmap.Draw(new Rect2I(this.image.Size), 5);
            var background = this.image.Palette.BackgroundColorIndex;

            // Invert changes the region object in place. The local region, still the image's
            // region, now contains the origin and not (5,5).
            Assert.True(this.history.Execute("invert", ProjectOperations.InvertRegion(DateTime.Now, this.image)));
            Assert.True(region.Contains(Vector2I.Zero));
            Assert.False(region.Contains(new Vector2I(5, 5)));
            this.history.Undo();

            Assert.True(this.history.Execute("deselect", ProjectOperations.DeselectRegion(DateTime.Now, this.image)));
            Assert.Null(this.image.Region);
            // With no region left, a second deselect has nothing to do and returns null.
            Assert.Null(ProjectOperations.DeselectRegion(DateTime.Now, this.image));
            this.history.Undo();
            // Undo puts back the same Region instance.
            Assert.Same(region, this.image.Region);

            // Crop turns the sprite image's 8-by-8 selected block into a new image at index 1. It
            // clears that block in the source to the background index, and pixels outside the
            // block stay 5.
            Assert.True(this.history.Execute("crop", RegionOperations.Crop(this.project, this.sprite, DateTime.Now)));
            var cropped = this.project.Images[1];
            Assert.Equal(new Vector2I(8, 8), cropped.Size);
            Assert.All(cropped.Bitmap.CopyPixels(), x => Assert.Equal(5, x));
            Assert.Equal(background, this.image.Bitmap.GetPixel(new Vector2I(5, 5)));
            Assert.Equal(5, this.image.Bitmap.GetPixel(Vector2I.Zero));
            this.history.Undo();
            Assert.Single(this.project.Images);
            Assert.Equal(5, this.image.Bitmap.GetPixel(new Vector2I(5, 5)));
        }

        [Fact]
        public void FlipRotateAndCombineImages()
        {
            // A single index-5 pixel at (1,0) marks where the flip and the rotate move the image.
            this.image.Bitmap.Draw(new Rect2I(1, 0, 1, 1), 5);

            this.history.Execute("flip", ScreenOperations.FlipImages(this.screen, this.screen.SelectedOrFocusedSprites, FlipMode.Horizontal, DateTime.Now));
            // A horizontal flip of the 32-wide image maps x to 31 - x, so the pixel moves from x 1
            // to x 30.
            Assert.Equal(5, this.image.Bitmap.GetPixel(new Vector2I(30, 0)));
            this.history.Undo();

            this.history.Execute("rotate", ScreenOperations.RotateImages(this.project, this.screen, this.screen.SelectedOrFocusedSprites, ImageRotateMode.Clockwise, DateTime.Now));
            // A clockwise turn of the 32-by-32 image maps (x, y) to (31 - y, x). The flip was
            // undone first, so (1,0) goes to (31,1).
            Assert.Equal(5, this.image.Bitmap.GetPixel(new Vector2I(31, 1)));
            this.history.Undo();
            Assert.Equal(5, this.image.Bitmap.GetPixel(new Vector2I(1, 0)));

            var other = new Image(new Vector2I(16, 16)) { Palette = this.image.Palette };
            other.Bitmap.Draw(new Rect2I(other.Size), 7);
            this.project.Images.Add(other);
            this.AddSprite(other, new Vector2I(32, 0));
            // Combining keeps the first image and grows it to the box around both sprites: 32 + 16
            // = 48 wide and max(32, 16) = 32 high. The other image's pixels go in at its sprite's
            // offset, and the other image and its sprite are removed; (40,8) lies inside that
            // 16-by-16 block.
            Assert.True(this.history.Execute("combine", ScreenOperations.CombineImages(this.project, this.screen, this.screen.Sprites.ToArray(), DateTime.Now)));
            Assert.Same(this.image, Assert.Single(this.project.Images));
            Assert.Single(this.screen.Sprites);
            Assert.Equal(new Vector2I(48, 32), this.image.Size);
            Assert.Equal(7, this.image.Bitmap.GetPixel(new Vector2I(40, 8)));
            this.history.Undo();
            Assert.Equal(2, this.project.Images.Count);
            Assert.Equal(new Vector2I(32, 32), this.image.Size);
        }

        [Fact]
        public void CreateClipOverSpritesAndInsertIt()
        {
            var second = this.AddSprite(this.image, new Vector2I(32, 0));
            // The sprites are passed second-first, yet the frames come out at Zero, then (32,0).
            // The clip's size is one 32-by-32 frame, not the 64-wide box around both.
            var clip = AnimationClipOperations.CreateClip(this.project, new[] { second, this.sprite });
            Assert.Equal(new Vector2I(32, 32), clip.Size);
            Assert.Equal(new[] { Vector2I.Zero, new Vector2I(32, 0) }, clip.Frames.Select(x => x.Location));

            // CreateClip only builds the clip; it reaches the screen's Clips through InsertClip.
            Assert.True(this.history.Execute("clip", this.project.InsertClip(DateTime.Now, clip)));
            Assert.Same(clip, Assert.Single(this.screen.Clips));
            this.history.Undo();
            Assert.Empty(this.screen.Clips);

            // Given a rectangle, CreateClip makes one frame at the rectangle's location, with the
            // rectangle's size.
            var single = AnimationClipOperations.CreateClip(this.project, new Rect2I(this.sprite.Location, this.sprite.Size));
            Assert.Equal(this.sprite.Size, single.Size);
            Assert.Equal(this.sprite.Location, Assert.Single(single.Frames).Location);
        }

        [Fact]
        public void PasteSpritesIntoAnotherScreenUntilTheirImageIsDeleted()
        {
            var second = this.AddSprite(this.image, new Vector2I(40, 8));
            // With second selected as well, SelectedOrFocusedSprites yields both sprites. They are
            // copied to an array before the focus moves to the new screen.
            this.screen.SelectedSprites.Add(second);
            var copied = this.screen.SelectedOrFocusedSprites.ToArray();
            var props = new ScreenProps();
            props.GetFrom(this.screen);
            // NewScreen also focuses the new screen, and that is where the paste goes.
            this.history.Execute("screen", this.project.NewScreen(DateTime.Now, props));
            var other = this.project.FocusedScreen;
            Assert.NotSame(this.screen, other);

            this.project.NewSpriteLocation = new Vector2I(100, 50);
            // The pasted group keeps its spacing, with the sprite at Zero landing on
            // NewSpriteLocation: Zero and (40,8) become (100,50) and (140,58).
            Assert.True(this.history.Execute("paste", this.project.PasteSprites(DateTime.Now, copied)));
            Assert.Equal(2, other.Sprites.Count);
            Assert.Equal(new[] { new Vector2I(100, 50), new Vector2I(140, 58) }, other.Sprites.Select(x => x.Location).OrderBy(x => x.X));
            Assert.All(other.Sprites, x => Assert.Same(this.image, x.Image));
            Assert.Equal(2, this.screen.Sprites.Count);
            this.history.Undo();
            Assert.Empty(other.Sprites);

            this.project.FocusedScreen = this.screen;
            // Both selected sprites are deleted, which frees the image so that DeleteImage can
            // succeed.
            this.history.Execute("sprites", this.project.DeleteSelectedSprites(DateTime.Now));
            this.history.Execute("image", this.project.DeleteImage(DateTime.Now, this.image));
            Assert.Empty(this.project.Images);
            this.project.FocusedScreen = other;
            // The copied sprites still point at the deleted image, so pasting them returns null.
            Assert.Null(this.project.PasteSprites(DateTime.Now, copied));
        }

        [Fact]
        public void ImportedImageBecomesASprite()
        {
            // The imported image brings its own palette, and importing adds both the image and
            // that palette to the project.
            var imported = new Image(new Vector2I(8, 4)) { Palette = new ColorPalette() };
            this.project.NewSpriteLocation = new Vector2I(100, 50);
            Assert.True(this.history.Execute("paste", this.project.ImportImages(DateTime.Now, new[] { imported })));
            Assert.Contains(imported, this.project.Images);
            Assert.Contains(imported.Palette, this.project.Palettes);
            Assert.Equal(new Vector2I(100, 50), this.screen.Sprites.Single(x => x.Image == imported).Location);
            this.history.Undo();
            Assert.DoesNotContain(imported, this.project.Images);
        }
    }
}
