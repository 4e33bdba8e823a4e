/*
 * Checks the operations behind the screen window, the palette properties window and the palette
 * grid on a fresh default project. The fields hold the default screen, the image of its focused
 * sprite and the project's focused palette, which is the palette that image uses. Each test runs
 * an operation through the history, checks the change, then undoes it and checks that the defaults
 * come back.
 */
using System;
using System.Linq;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Media;
using PelneVan.Operations;
using Xunit;

namespace PelneVan.Applications.Pxrite.Tests
{
    /// <summary>The model operations behind the screen window, the palette properties window and the palette grid.</summary>
    public class ScreenAndPaletteTests
    {
        private readonly UndoableOperationHistory history = new UndoableOperationHistory();
        private readonly Project project;
        private readonly Screen screen;
        private readonly Image image;
        private readonly ColorPalette palette;

        public ScreenAndPaletteTests()
        {
            this.project = Fixtures.NewProject(this.history);
            this.screen = this.project.FocusedScreen;
            this.image = this.screen.FocusedSprite.Image;
            this.palette = this.project.FocusedPalette;
        }

        [Fact]
        public void NewScreenAndScreenProperties()
        {
            // New screen: the window starts from the focused screen's values and a new title
            var props = new ScreenProps();
            props.GetFrom(this.screen);
            props.Title = "Screen 1";
            props.Size = new Vector2I(64, 48);
            props.BackgroundColor = Rgba32Colors.Blue;
            // NewScreen appends the screen after the existing one and focuses it. Undo removes it
            // and gives focus back to the original screen.
            Assert.True(this.history.Execute("create", this.project.NewScreen(DateTime.Now, props)));
            var created = this.project.FocusedScreen;
            Assert.Equal(new[] { this.screen, created }, this.project.Screens);
            Assert.Equal("Screen 1", created.Info.Title);
            Assert.Equal(new Vector2I(64, 48), created.Size);
            Assert.Equal(Rgba32Colors.Blue, created.BackgroundColor);
            this.history.Undo();
            Assert.Same(this.screen, Assert.Single(this.project.Screens));
            Assert.Same(this.screen, this.project.FocusedScreen);

            // Screen properties: the window edits the props of the focused screen
            var edit = new ScreenProps { Screen = this.screen };
            edit.Title = "Stage";
            edit.Size = new Vector2I(20, 16);
            edit.BackgroundColor = Rgba32Colors.Red;
            // UpdateScreen applies all three values. Shrinking the screen to 20 by 16 leaves the
            // 32-by-32 sprite as it was.
            Assert.True(this.history.Execute("update", this.project.UpdateScreen(DateTime.Now, edit.Screen, edit)));
            Assert.Equal("Stage", this.screen.Info.Title);
            Assert.Equal(new Vector2I(20, 16), this.screen.Size);
            Assert.Equal(Rgba32Colors.Red, this.screen.BackgroundColor);
            var sprite = Assert.Single(this.screen.Sprites);
            Assert.Equal(new Vector2I(32, 32), sprite.Size);
            this.history.Undo();
            // These are the values the default screen starts with.
            Assert.Equal("Default Screen", this.screen.Info.Title);
            Assert.Equal(new Vector2I(1024, 1024), this.screen.Size);
            Assert.Equal(Rgba32Colors.Gray, this.screen.BackgroundColor);
        }

        [Fact]
        public void PalettePropertiesTitleAndBackgroundIndex()
        {
            var props = new ColorPaletteProps { Palette = this.palette };
            props.Title = "Palette 1";
            props.BackgroundColorIndex = 3;
            Assert.True(this.history.Execute("palette", this.project.UpdatePalette(DateTime.Now, props.Palette, props)));
            Assert.Equal("Palette 1", this.palette.Info.Title);
            Assert.Equal(3, this.palette.BackgroundColorIndex);
            // Undo shows that the default palette starts with no title and background index 0.
            this.history.Undo();
            Assert.Null(this.palette.Info.Title);
            Assert.Equal(0, this.palette.BackgroundColorIndex);
        }

        [Fact]
        public void PaletteGridMovesColorsAndSetsTheBackgroundIndex()
        {
            this.palette.SetColor(1, Rgba32Colors.Red);
            this.palette.SetColor(2, Rgba32Colors.Blue);
            this.palette.SetColor(3, Rgba32Colors.Green);
            this.image.Bitmap.Draw(new Rect2I(0, 0, 4, 4), 1);
            this.image.Bitmap.Draw(new Rect2I(4, 0, 4, 4), 3);
            var other = new Image(new Vector2I(8, 8)) { Palette = this.palette };
            other.Bitmap.Draw(new Rect2I(0, 0, 8, 2), 2);
            other.Bitmap.Draw(new Rect2I(0, 2, 8, 2), 1);
            // The second image joins project.Images so that look, which walks that list, covers
            // its pixels too.
            this.project.Images.Add(other);
            // Collects the colour every pixel of every project image shows. An equal result means
            // no pixel changed its visible colour.
            Func<Rgba32Color[]> look = () => this.project.Images.SelectMany(x => x.Bitmap.CopyPixels()).Select(x => this.palette.GetColor(x)).ToArray();
            var before = look();

            // Drag colour 1 onto cell 3 (the grid's palette is the project's focused palette)
            Assert.True(this.history.Execute("move", ColorPaletteOperations.MoveColor(this.project, this.project.FocusedPalette, 1, 3, DateTime.Now)));
            // Moving colour 1 to cell 3 shifts 2 and 3 down one place: red goes to 3, blue to 1
            // and green to 2. Pixels are renumbered the same way, so the red pixel at the origin
            // now reads 3.
            Assert.Equal(Rgba32Colors.Red, this.palette.GetColor(3));
            Assert.Equal(Rgba32Colors.Blue, this.palette.GetColor(1));
            Assert.Equal(3, this.image.Bitmap.GetPixel(Vector2I.Zero));
            Assert.Equal(before, look());
            this.history.Undo();
            Assert.Equal(Rgba32Colors.Red, this.palette.GetColor(1));
            // Undo renumbers the second image's pixels too, so its row at y 2 reads 1 again.
            Assert.Equal(1, other.Bitmap.GetPixel(new Vector2I(0, 2)));
            Assert.Equal(before, look());

            // Right-click on cell 2
            Assert.True(this.history.Execute("background", ColorPaletteOperations.SetBackgroundColorIndex(this.project.FocusedPalette, 2, DateTime.Now)));
            // Undo sets the background index back to 0.
            Assert.Equal(2, this.palette.BackgroundColorIndex);
            this.history.Undo();
            Assert.Equal(0, this.palette.BackgroundColorIndex);
        }
    }
}
