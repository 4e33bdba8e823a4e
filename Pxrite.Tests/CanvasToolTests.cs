/*
 * Drives the toolbox tools as the canvas does and checks their effect on the fixture's focused
 * sprite. The sprite sits at (10, 10), so a screen position minus 10 gives the bitmap pixel. Each
 * completed tool operation goes into the history so that tests can undo it. The tests cover
 * drawing with a new color, pixel moves, color picking, sprite moving and selecting, and region
 * selection.
 */
using System;
using System.Linq;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Core;
using PelneVan.Media;
using PelneVan.Operations;
using Xunit;

namespace PelneVan.Applications.Pxrite.Tests
{
    /// <summary>The tools as the canvas drives them, with their operations recorded as the main window does.</summary>
    public class CanvasToolTests
    {
        private readonly UndoableOperationHistory history = new UndoableOperationHistory();
        private readonly Observer observer = new Observer();
        private readonly Project project;
        private readonly Screen screen;
        private readonly Sprite sprite;
        private readonly Image image;
        private readonly Toolbox toolbox;

        public CanvasToolTests()
        {
            this.project = Fixtures.NewProject(this.history);
            this.screen = this.project.FocusedScreen;
            this.sprite = this.screen.FocusedSprite;
            this.sprite.Location = new Vector2I(10, 10);
            this.image = this.sprite.Image;
            this.toolbox = new Toolbox { Project = this.project };
            // Each completed operation is executed into the history under its operation code name,
            // which is what the Undo calls below rely on.
            this.observer.Attach(this.toolbox.OperationCompleted, (s, e) =>
                this.history.Execute(this.toolbox.OperationCode.ToString(), this.toolbox.Operation));
        }

        /// <summary>A left-button drag on the canvas, in screen pixels.</summary>
        private void Drag(Tool tool, Vector2I from, Vector2I to)
        {
            this.toolbox.SelectedTool = tool;
            this.toolbox.CursorPosition = from;
            this.toolbox.SelectedTool.Down(this.toolbox.CursorPosition);
            this.toolbox.CursorPosition = to;
            // Only one Move is sent, so the tools see the end point directly with no positions in
            // between.
            this.toolbox.SelectedTool.Move(this.toolbox.CursorPosition);
            this.toolbox.SelectedTool.Up();
        }

        [Fact]
        public void LineRectangleAndFillDrawWithANewColor()
        {
            var color = Rgba32Color.FromRgb(200, 100, 50);
            var palette = this.image.Palette;
            var bitmap = this.image.Bitmap;
            this.toolbox.Color = color;
            // A row of index 5 at y = 8 across x 0 to 31 acts as a wall for the fill below.
            bitmap.Draw(new Rect2I(0, 8, 32, 1), 5);

            // Screen (12,12) to (18,15) becomes bitmap (2,2) to (8,5). The new color enters the
            // palette, and its index is read back from the start pixel.
            this.Drag(this.toolbox.Toolset.Line, new Vector2I(12, 12), new Vector2I(18, 15));
            var index = bitmap.GetPixel(new Vector2I(2, 2));
            Assert.Equal(color, palette.GetColor((byte)index));
            Assert.Equal(index, bitmap.GetPixel(new Vector2I(8, 5)));
            // (8,2) is a corner the line skips, which shows a line was drawn rather than a box.
            Assert.Equal(0, bitmap.GetPixel(new Vector2I(8, 2)));
            this.history.Undo();
            Assert.Equal(0, bitmap.GetPixel(new Vector2I(2, 2)));
            // Undo also takes the color out of the palette, so FindColor returns -1.
            Assert.Equal(-1, palette.FindColor(color));

            // Bitmap (2,2) to (5,4). The interior pixel (3,3) takes the color too, so the
            // rectangle is filled, while (6,4) and (2,5) just outside stay 0.
            this.Drag(this.toolbox.Toolset.Rectangle, new Vector2I(12, 12), new Vector2I(15, 14));
            Assert.All(new[] { new Vector2I(2, 2), new Vector2I(3, 3), new Vector2I(5, 4) }, x => Assert.Equal(index, bitmap.GetPixel(x)));
            Assert.Equal(0, bitmap.GetPixel(new Vector2I(6, 4)));
            Assert.Equal(0, bitmap.GetPixel(new Vector2I(2, 5)));
            Assert.Equal(color, palette.GetColor((byte)index));
            this.history.Undo();

            // A click at bitmap (2,2) floods the zero pixels above the row of 5 as far as (31,7),
            // without crossing to (0,9).
            this.Drag(this.toolbox.Toolset.Fill, new Vector2I(12, 12), new Vector2I(12, 12));
            Assert.Equal(index, bitmap.GetPixel(new Vector2I(31, 7)));
            Assert.Equal(5, bitmap.GetPixel(new Vector2I(0, 8)));
            Assert.Equal(0, bitmap.GetPixel(new Vector2I(0, 9)));
            Assert.Equal(color, palette.GetColor((byte)index));
            this.history.Undo();
            Assert.Equal(0, bitmap.GetPixel(new Vector2I(31, 7)));
        }

        [Fact]
        public void PixelMoveMovesTheSelectionOrTheWholeImage()
        {
            var bitmap = this.image.Bitmap;
            // Index 5 fills (0,0) to (1,1) and index 6 fills (4,0) to (5,1); the region selects
            // only the first block.
            bitmap.Draw(new Rect2I(0, 0, 2, 2), 5);
            bitmap.Draw(new Rect2I(4, 0, 2, 2), 6);
            var region = new Region(this.image.Size);
            region.Add(new Rect2I(0, 0, 2, 2));
            this.image.Region = region;

            // A drag of (3,2) moves only the selected pixels, and the region with them, leaving 0
            // behind and the 6 block in place.
            this.Drag(this.toolbox.Toolset.PixelMove, new Vector2I(10, 10), new Vector2I(13, 12));
            Assert.Equal(5, bitmap.GetPixel(new Vector2I(3, 2)));
            Assert.Equal(0, bitmap.GetPixel(new Vector2I(0, 0)));
            Assert.Equal(6, bitmap.GetPixel(new Vector2I(4, 0)));
            Assert.True(region.Contains(new Vector2I(3, 2)));
            Assert.False(region.Contains(Vector2I.Zero));
            this.history.Undo();
            Assert.Equal(5, bitmap.GetPixel(new Vector2I(0, 0)));
            Assert.Equal(0, bitmap.GetPixel(new Vector2I(3, 2)));
            Assert.True(region.Contains(Vector2I.Zero));

            // With no region, a drag of (0,3) moves the whole image, both blocks included.
            this.image.Region = null;
            this.Drag(this.toolbox.Toolset.PixelMove, new Vector2I(10, 10), new Vector2I(10, 13));
            Assert.Equal(5, bitmap.GetPixel(new Vector2I(0, 3)));
            Assert.Equal(6, bitmap.GetPixel(new Vector2I(4, 3)));
            Assert.Equal(0, bitmap.GetPixel(new Vector2I(4, 0)));
            this.history.Undo();
            Assert.Equal(6, bitmap.GetPixel(new Vector2I(4, 0)));
            Assert.Equal(0, bitmap.GetPixel(new Vector2I(4, 3)));
        }

        [Fact]
        public void RightButtonPicksThePixelColor()
        {
            this.image.Palette.SetColor(5, Rgba32Colors.Red);
            this.image.Bitmap.Draw(new Rect2I(2, 3, 1, 1), 5);

            // Screen (12,13) is bitmap (2,3), the red index-5 pixel, and SubDown picks both its
            // color and its index.
            this.toolbox.CursorPosition = new Vector2I(12, 13);
            this.toolbox.SelectedTool.SubDown();
            Assert.Equal(Rgba32Colors.Red, this.toolbox.Color);
            Assert.Equal(5, this.toolbox.ColorIndex);
        }

        [Fact]
        public void SpritePickerMovesAndSelectsSprites()
        {
            var other = new Sprite(this.image) { Location = new Vector2I(100, 10) };
            this.screen.Sprites.Add(other);

            this.Drag(this.toolbox.Toolset.SpritePicker, new Vector2I(12, 12), new Vector2I(17, 14));
            // Pressing inside the focused sprite and dragging (5,2) moves it from (10,10) to
            // (15,12), while the sprite at (100,10) stays put.
            Assert.Equal(new Vector2I(15, 12), this.sprite.Location);
            Assert.Equal(new Vector2I(100, 10), other.Location);
            Assert.Equal(2, this.history.OperationCount);
            this.history.Undo();
            Assert.Equal(new Vector2I(10, 10), this.sprite.Location);

            // The Pencil pressed over empty space drags a selection rectangle, then comes back
            this.Drag(this.toolbox.Toolset.Pencil, new Vector2I(0, 0), new Vector2I(200, 50));
            // A rectangle from (0,0) to (200,50) covers both sprites, and the Pencil is selected
            // again afterwards.
            Assert.Equal(new[] { this.sprite, other }, this.screen.SelectedSprites);
            Assert.Same(this.toolbox.Toolset.Pencil, this.toolbox.SelectedTool);

            // Ctrl-click with no sprite focused selects just the clicked one
            this.screen.FocusedSprite = null;
            this.screen.SelectedSprites.Clear();
            this.toolbox.IsCtrlDown = true;
            this.Drag(this.toolbox.Toolset.SpritePicker, new Vector2I(101, 11), new Vector2I(101, 11));
            Assert.Equal(new[] { other }, this.screen.SelectedSprites);
        }

        [Fact]
        public void RegionRectangleAndRegionFillSelectAndCtrlAdds()
        {
            this.image.Bitmap.Draw(new Rect2I(0, 0, 4, 4), 5);
            this.image.Bitmap.Draw(new Rect2I(20, 20, 4, 4), 5);

            // Screen (12,12) to (15,14) selects bitmap (2,2) to (5,4): 4 by 3, which is 12 points.
            this.Drag(this.toolbox.Toolset.RegionRectangle, new Vector2I(12, 12), new Vector2I(15, 14));
            var region = this.image.Region;
            Assert.Equal(new Rect2I(2, 2, 4, 3), region.SelectionBounds);
            Assert.Equal(12, region.SelectionPoints.Count());

            // Ctrl held: the canvas sets IsCtrlDown from Keyboard.Modifiers
            this.toolbox.IsCtrlDown = true;
            // With Ctrl held, a 2 by 2 drag at bitmap (20,20) adds 4 points (12 + 4 = 16) and
            // keeps the first rectangle.
            this.Drag(this.toolbox.Toolset.RegionRectangle, new Vector2I(30, 30), new Vector2I(31, 31));
            Assert.Equal(16, region.SelectionPoints.Count());
            Assert.True(region.Contains(new Vector2I(2, 2)));
            Assert.True(region.Contains(new Vector2I(21, 21)));
            this.toolbox.IsCtrlDown = false;
            this.history.Undo();
            this.history.Undo();
            Assert.Null(this.image.Region);

            // A region fill at bitmap (1,1) selects the 4 by 4 block of index 5, which is 16
            // points.
            this.Drag(this.toolbox.Toolset.RegionFill, new Vector2I(11, 11), new Vector2I(11, 11));
            region = this.image.Region;
            Assert.Equal(new Rect2I(0, 0, 4, 4), region.SelectionBounds);
            Assert.Equal(16, region.SelectionPoints.Count());
            this.toolbox.IsCtrlDown = true;
            // Ctrl-adding the second block at bitmap (21,21) brings the count to 32, and one undo
            // returns it to 16.
            this.Drag(this.toolbox.Toolset.RegionFill, new Vector2I(31, 31), new Vector2I(31, 31));
            Assert.Equal(32, region.SelectionPoints.Count());
            Assert.True(region.Contains(new Vector2I(23, 23)));
            this.history.Undo();
            Assert.Equal(16, region.SelectionPoints.Count());
        }
    }
}
