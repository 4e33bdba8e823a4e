/*
 * Tests that a pencil stroke made through the toolbox yields one completed operation, which only
 * changes the sprite's bitmap once the undo history executes it and is reverted by undo. They also
 * check that shrinking a rectangle past its size gives an empty one.
 */
using System;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Core;
using PelneVan.Media;
using PelneVan.Operations;
using Xunit;

namespace PelneVan.Applications.Pxrite.Tests
{
    public class ToolTests
    {
        [Fact]
        public void PencilOperationDrawsAndUndoes()
        {
            var history = new UndoableOperationHistory();
            var project = Fixtures.NewProject(history);
            var sprite = project.FocusedScreen.FocusedSprite;
            sprite.Location = new Vector2I(10, 10);
            var bitmap = sprite.Image.Bitmap;
            var toolbox = new Toolbox { Project = project };
            toolbox.SelectedTool = toolbox.Toolset.Pencil;
            var completed = 0;
            var observer = new Observer();
            observer.Attach(toolbox.OperationCompleted, (s, e) => completed++);

            toolbox.SelectedTool.Down(new Vector2I(12, 12));
            toolbox.SelectedTool.Move(new Vector2I(15, 12));
            toolbox.SelectedTool.Up();
            Assert.Equal(1, completed);
            // Finishing the stroke alone must leave the bitmap untouched.
            Assert.Equal(0, bitmap.GetPixel(new Vector2I(3, 2)));

            Assert.True(history.Execute("pencil", toolbox.Operation));
            // With the sprite at (10,10), the stroke from (12,12) to (15,12) is expected on row 2,
            // so pixels (3,2) and (5,2) share one index.
            var index = bitmap.GetPixel(new Vector2I(3, 2));
            Assert.NotEqual(0, index);
            Assert.Equal(index, bitmap.GetPixel(new Vector2I(5, 2)));
            Assert.Equal(Rgba32Colors.Black, sprite.Image.Palette.GetColor((byte)index));

            history.Undo();
            Assert.Equal(0, bitmap.GetPixel(new Vector2I(3, 2)));
        }

        [Fact]
        public void RectangleShrunkPastItsSizeIsEmpty()
        {
            // A 4 by 6 rectangle shrunk by 3 is expected to clamp to zero size rather than go
            // negative.
            var rect = Rect2I.Resize(new Rect2I(0, 0, 4, 6), -3);
            Assert.True(rect.IsEmpty);
            Assert.Equal(Vector2I.Zero, rect.Size);
        }
    }
}
