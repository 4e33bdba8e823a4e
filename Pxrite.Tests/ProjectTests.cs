/*
 * Checks project-wide behaviour: the default-screen operation with Undo and Redo, how a macro
 * counts as unsaved work, and which palette is the focused one. It also saves a project to XML and
 * loads it back. Each test makes its own project and history, and compares object identity as well
 * as values where references matter.
 */
using System;
using System.IO;
using System.Linq;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Media;
using PelneVan.Operations;
using Xunit;

namespace PelneVan.Applications.Pxrite.Tests
{
    public class ProjectTests
    {
        [Fact]
        public void NewDefaultScreenIsUndoneAndRedone()
        {
            var project = new Project();
            var history = new UndoableOperationHistory();

            // One operation adds a screen, an image, the palette the image uses and a sprite
            // showing it, and focuses the screen.
            Assert.True(history.Execute("new", project.NewDefaultScreen(DateTime.Now)));

            var screen = Assert.Single(project.Screens);
            var image = Assert.Single(project.Images);
            Assert.Same(Assert.Single(project.Palettes), image.Palette);
            Assert.Same(image, Assert.Single(screen.Sprites).Image);
            Assert.Same(screen, project.FocusedScreen);

            history.Undo();
            Assert.Empty(project.Screens);
            Assert.Empty(project.Images);
            Assert.Empty(project.Palettes);
            // Undo removes all four and clears the screen focus.
            Assert.Null(project.FocusedScreen);

            // Redo brings back the same instances, not new ones.
            history.Redo();
            Assert.Same(screen, Assert.Single(project.Screens));
            Assert.Same(image, Assert.Single(project.Images));

            // a macro of several operations is one unsaved operation, as its Undo is
            history.ResetUnsavedOperationCount();
            // The macro groups both Executes, so they add only 1 to the unsaved count, which was
            // reset just before. One Undo removes both screens and brings the count back to 0.
            history.BeginMacro("macro");
            history.Execute("first", project.NewDefaultScreen(DateTime.Now));
            history.Execute("second", project.NewDefaultScreen(DateTime.Now));
            history.CloseMacro();
            Assert.Equal(3, project.Screens.Count);
            Assert.Equal(1, history.UnsavedOperationCount);
            history.Undo();
            Assert.Same(screen, Assert.Single(project.Screens));
            Assert.Equal(0, history.UnsavedOperationCount);
        }

        [Fact]
        public void FocusedPaletteFollowsTheSpriteOfTheFocusedScreen()
        {
            var history = new UndoableOperationHistory();
            var project = Fixtures.NewProject(history);
            var first = project.FocusedScreen;
            history.Execute(project.NewDefaultScreen(DateTime.Now));
            var second = project.FocusedScreen;
            Assert.NotSame(first, second);

            project.FocusedScreen = first;
            Assert.Same(first.FocusedSprite.Image.Palette, project.FocusedPalette);
            var palette = new ColorPalette();
            // A palette set on the sprite itself takes over from its image's palette as the
            // focused palette.
            first.FocusedSprite.Palette = palette;
            Assert.Same(palette, project.FocusedPalette);
        }

        [Fact]
        public void SavedProjectLoadsBack()
        {
            var history = new UndoableOperationHistory();
            var project = Fixtures.NewProject(history);
            var screen = project.FocusedScreen;
            var image = project.Images[0];
            image.Palette.SetColor(5, Rgba32Color.FromRgb(10, 20, 30));
            image.Bitmap.Draw(new Rect2I(2, 3, 4, 5), 5);
            var second = screen.Sprites[0].CreateCopy();
            second.Location = new Vector2I(40, 50);
            screen.Sprites.Add(second);
            // Both sprites become frames. The second frame gets 250 ms so the round trip can show
            // that durations are kept per frame.
            var clip = AnimationClipOperations.CreateClip(project, screen.Sprites);
            clip.Frames[1].Duration = TimeSpan.FromMilliseconds(250);
            history.Execute(project.InsertClip(DateTime.Now, clip));

            var writer = new StringWriter();
            new XmlProjectDocument { Project = project }.Save(writer);
            // The saved text names the base64-deflate encoding used for the bitmap data.
            Assert.Contains("base64-deflate", writer.ToString());
            var document = new XmlProjectDocument();
            document.Load(new StringReader(writer.ToString()));
            var loaded = document.Project;

            var loadedImage = Assert.Single(loaded.Images);
            // After loading, the image and the palette list share one ColorPalette object, and
            // every loaded sprite points at the one loaded image.
            Assert.Same(Assert.Single(loaded.Palettes), loadedImage.Palette);
            Assert.Equal(Rgba32Color.FromRgb(10, 20, 30), loadedImage.Palette.GetColor(5));
            Assert.Equal(image.Bitmap.CopyPixels(), loadedImage.Bitmap.CopyPixels());
            // The rectangle at (2,3), 4 wide and 5 high, covers (3,4).
            Assert.Equal(5, loadedImage.Bitmap.GetPixel(new Vector2I(3, 4)));
            var loadedScreen = Assert.Single(loaded.Screens);
            Assert.Equal(screen.Size, loadedScreen.Size);
            Assert.Equal(screen.Sprites.Select(x => x.Location), loadedScreen.Sprites.Select(x => x.Location));
            Assert.All(loadedScreen.Sprites, x => Assert.Same(loadedImage, x.Image));
            var loadedClip = Assert.Single(loadedScreen.Clips);
            Assert.Equal(clip.Size, loadedClip.Size);
            Assert.Equal(clip.Frames.Select(x => x.Duration), loadedClip.Frames.Select(x => x.Duration));
        }
    }
}
