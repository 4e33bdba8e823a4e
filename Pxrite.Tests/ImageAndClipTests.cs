/*
 * Checks the model operations behind the image window, the clip window and the list thumbnails.
 * Each test starts from a fresh default project with its own history. Operations go through
 * Execute and their results are asserted, and Undo shows that a resize, a frame move or a clip
 * delete reverses fully. Factories with nothing to change return null, and several tests assert
 * that directly.
 */
using System;
using System.Linq;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Media;
using PelneVan.Operations;
using Xunit;

namespace PelneVan.Applications.Pxrite.Tests
{
    /// <summary>The model operations behind the image window, the clip window and the list thumbnails.</summary>
    public class ImageAndClipTests
    {
        private readonly UndoableOperationHistory history = new UndoableOperationHistory();
        private readonly Project project;
        private readonly Screen screen;

        public ImageAndClipTests()
        {
            this.project = Fixtures.NewProject(this.history);
            this.screen = this.project.FocusedScreen;
        }

        /// <summary>
        /// The box is 64 by 48, and the smaller of the two ratios sets the scale. 1024 by 64 scales
        /// by 64/1024 to 64 by 4, and 64 by 1024 scales by 48/1024 to 3 by 48. 32 by 16 already
        /// fits and keeps its size.
        /// </summary>
        [Theory]
        [InlineData(1024, 64, 64, 4)]
        [InlineData(64, 1024, 3, 48)]
        [InlineData(32, 16, 32, 16)]
        public void ThumbnailFitsInsideItsBox(int width, int height, int thumbnailWidth, int thumbnailHeight)
        {
            Assert.Equal(new Vector2I(thumbnailWidth, thumbnailHeight), SizeHelper.GetThumbnailSize(new Vector2I(width, height), new Vector2I(64, 48)));
        }

        [Fact]
        public void NewImageAndUpdateImage()
        {
            this.project.NewSpriteLocation = new Vector2I(200, 100);
            var props = new ImageProps { Title = "Image 1", Size = new Vector2I(16, 8) };
            // NewImage focuses the new image and adds a palette of its own, making two palettes.
            // It also places a sprite for the image at NewSpriteLocation on the focused screen.
            Assert.True(this.history.Execute("new", this.project.NewImage(DateTime.Now, props)));
            var image = this.project.FocusedImage;
            Assert.Equal("Image 1", image.Info.Title);
            Assert.Equal(new Vector2I(16, 8), image.Size);
            Assert.Equal(2, this.project.Palettes.Count);
            Assert.Equal(new Vector2I(200, 100), this.screen.Sprites.Single(x => x.Image == image).Location);
            // Default props give null instead of an operation.
            Assert.Null(this.project.NewImage(DateTime.Now, new ImageProps()));

            // Props bound to the image start from its current values, so only the size changes
            // here. The two Undos below reverse the resize, then the creation.
            var update = new ImageProps { Image = image };
            update.Size = new Vector2I(20, 10);
            Assert.True(this.history.Execute("update", this.project.UpdateImage(DateTime.Now, image, update)));
            Assert.Equal(new Vector2I(20, 10), image.Size);
            this.history.Undo();
            Assert.Equal(new Vector2I(16, 8), image.Size);
            this.history.Undo();
            Assert.DoesNotContain(image, this.project.Images);
        }

        [Fact]
        public void RemoveUnusedColorsKeepsAnImageThatSwitchedPalette()
        {
            var palette = this.screen.FocusedSprite.Image.Palette;
            palette.SetColor(7, Rgba32Colors.Green);
            Assert.True(this.history.Execute("new", this.project.NewImage(DateTime.Now, new ImageProps { Size = new Vector2I(8, 8) })));
            var image = this.project.FocusedImage;
            image.Bitmap.Draw(new Rect2I(0, 0, 2, 2), 7);
            // The new image uses its own palette, so its index-7 pixels don't count as use of this
            // palette, and 7 is reported as unused.
            Assert.Contains((byte)7, this.project.FindUnusedColorIndices(palette));

            var update = new ImageProps { Image = image };
            update.Palette = palette;
            // Switching the image onto this palette makes its pixels use 7 there. The removal
            // after it keeps green, renumbering the pixel to wherever green ends up.
            Assert.True(this.history.Execute("palette", this.project.UpdateImage(DateTime.Now, image, update)));
            Assert.True(this.history.Execute("colors", ColorPaletteOperations.RemoveUnusedColors(this.project, palette, DateTime.Now)));
            Assert.Equal(Rgba32Colors.Green, palette.GetColor((byte)image.Bitmap.GetPixel(Vector2I.Zero)));
        }

        [Fact]
        public void ClipSizeDurationAndOrder()
        {
            var sprite = this.screen.FocusedSprite;
            var second = new Sprite(sprite.Image) { Location = new Vector2I(32, 0) };
            this.screen.Sprites.Add(second);
            var clip = AnimationClipOperations.CreateClip(this.project, new[] { sprite, second });
            this.history.Execute("clip", this.project.InsertClip(DateTime.Now, clip));
            var frames = clip.Frames.ToArray();

            // SetSize sets the clip's frame size. Asking again for the size it already has returns
            // null.
            this.history.Execute("size", AnimationClipOperations.SetSize(clip, new Vector2I(16, 16), DateTime.Now));
            Assert.Equal(new Vector2I(16, 16), clip.Size);
            Assert.Null(AnimationClipOperations.SetSize(clip, new Vector2I(16, 16), DateTime.Now));

            // SetDuration gives every frame passed the same duration.
            this.history.Execute("duration", AnimationClipFrameOperations.SetDuration(DateTime.Now, frames, TimeSpan.FromMilliseconds(250)));
            Assert.All(clip.Frames, x => Assert.Equal(TimeSpan.FromMilliseconds(250), x.Duration));

            // Moving frames[1] to position 0 reorders the clip and updates that frame's Index.
            this.history.Execute("move", AnimationClipFrameOperations.Move(DateTime.Now, new[] { frames[1] }, 0));
            Assert.Equal(new[] { frames[1], frames[0] }, clip.Frames);
            Assert.Equal(0, frames[1].Index);

            // Three Undos reverse the move, the duration and the size, bringing back the 100 ms
            // duration and the 32-by-32 size.
            this.history.Undo();
            this.history.Undo();
            this.history.Undo();
            Assert.Equal(frames, clip.Frames);
            Assert.Equal(TimeSpan.FromMilliseconds(100), frames[0].Duration);
            Assert.Equal(new Vector2I(32, 32), clip.Size);
        }

        [Fact]
        public void AddFrameAndDeleteClips()
        {
            var sprite = this.screen.FocusedSprite;
            var clip = AnimationClipOperations.CreateClip(this.project, new Rect2I(sprite.Location, sprite.Size));
            this.history.Execute("clip", this.project.InsertClip(DateTime.Now, clip));
            var first = Assert.Single(clip.Frames);

            // AddFrame puts the new frame one clip width to the right of the existing frame and
            // copies its duration.
            Assert.True(this.history.Execute("add", AnimationClipOperations.AddFrame(clip, DateTime.Now)));
            Assert.Equal(2, clip.Frames.Count);
            Assert.Equal(first.Location + new Vector2I(clip.Size.X, 0), clip.Frames[1].Location);
            Assert.Equal(first.Duration, clip.Frames[1].Duration);

            Assert.True(this.history.Execute("delete", this.project.DeleteClips(DateTime.Now, new[] { clip })));
            Assert.Empty(this.screen.Clips);
            // An empty clip list gives null.
            Assert.Null(this.project.DeleteClips(DateTime.Now, new AnimationClip[0]));
            this.history.Undo();
            Assert.Same(clip, Assert.Single(this.screen.Clips));
            // The second Undo removes the added frame and leaves the original frame instance.
            this.history.Undo();
            Assert.Same(first, Assert.Single(clip.Frames));
        }

        [Fact]
        public void FramesCopyOrMoveToTheScreen()
        {
            var sprite = this.screen.FocusedSprite;
            var clip = AnimationClipOperations.CreateClip(this.project, new Rect2I(sprite.Location, sprite.Size));
            this.history.Execute("clip", this.project.InsertClip(DateTime.Now, clip));
            this.project.NewSpriteLocation = new Vector2I(300, 40);

            // With false, the frame becomes a new focused sprite at NewSpriteLocation, and the
            // clip keeps its frame.
            Assert.True(this.history.Execute("copy", this.project.CopyAnimationClipFramesToScreen(DateTime.Now, clip.Frames.ToArray(), false)));
            Assert.Equal(new Vector2I(300, 40), this.screen.FocusedSprite.Location);
            Assert.Equal(2, this.screen.Sprites.Count);
            Assert.Single(clip.Frames);
            this.history.Undo();

            // With true, the frames move: the clip loses them, the screen gains the sprites, and
            // Undo reverses both.
            Assert.True(this.history.Execute("move", this.project.CopyAnimationClipFramesToScreen(DateTime.Now, clip.Frames.ToArray(), true)));
            Assert.Empty(clip.Frames);
            Assert.Equal(2, this.screen.Sprites.Count);
            this.history.Undo();
            Assert.Single(clip.Frames);
            Assert.Same(sprite, Assert.Single(this.screen.Sprites));
        }
    }
}
