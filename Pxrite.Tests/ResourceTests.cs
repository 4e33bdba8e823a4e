/*
 * Checks the resource files copied beside the test binaries, and the helpers that read and write
 * them: the CSV size presets and key bindings, the palette preset XML, the CSV profile, relative
 * paths and backups on save. Tests find files through Resource. The backup test works in a
 * throwaway temporary directory that it deletes at the end.
 */
using System;
using System.IO;
using System.Linq;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Core;
using PelneVan.IO;
using PelneVan.Media;
using Xunit;

namespace PelneVan.Applications.Pxrite.Tests
{
    /// <summary>The readers and writers that the program's start and exit use, on the resource files it ships.</summary>
    public class ResourceTests
    {
        private static string Resource(string name)
        {
            // Resolves against the test binary's directory, so the files must be copied to a
            // Resources folder in the build output.
            return Path.Combine(AppContext.BaseDirectory, "Resources", name);
        }

        [Theory]
        [InlineData("ImageSize.csv")]
        [InlineData("ScreenSize.csv")]
        public void SizePresetsHoldValidSizes(string name)
        {
            var rows = 0;
            Assert.True(FileHelper.LoadText(Resource(name), reader =>
            {
                var csv = new CsvReader(reader);
                // The first Read skips the header row.
                csv.Read();
                while (csv.Read())
                {
                    var row = csv.GetRow();
                    // Each row has three columns, and the first two, decoded as integers, must
                    // form a size Bitmap accepts.
                    Assert.Equal(3, row.Length);
                    Assert.True(Bitmap.IsValidSize(new Vector2I(Serializer.DecodeInt32(row[0]), Serializer.DecodeInt32(row[1]))));
                    rows++;
                }
            }));
            // Fails a file that holds only a header.
            Assert.True(rows > 0);
        }

        [Fact]
        public void KeyBindingsNameEveryTool()
        {
            // Skips the header and reads the first comma-separated field of each line as a
            // ToolCode.
            var tools = File.ReadAllLines(Resource("KeyBinding.csv")).Skip(1)
                .Select(x => Serializer.DecodeEnum<ToolCode>(x.Split(',')[0]));
            // Comparing the sorted sequences requires every tool but Unspecified to appear exactly
            // once. A missing, repeated or extra tool makes them differ.
            Assert.Equal(Enum.GetValues<ToolCode>().Where(x => x != ToolCode.Unspecified).OrderBy(x => x), tools.OrderBy(x => x));
        }

        [Fact]
        public void PalettePresetLoads()
        {
            var document = new XmlProjectDocument();
            Assert.True(FileHelper.LoadText(Resource("Palette.xml"), reader => document.Load(reader)));
            var palette = Assert.Single(document.Project.Palettes);
            Assert.Equal("Default", palette.Info.Title);
            Assert.Equal(ColorPalette.DefaultBackgroundColor, palette.GetColor(palette.BackgroundColorIndex));
            Assert.Equal(Rgba32Color.FromRgb(0, 51, 102), palette.GetColor(9));
        }

        [Fact]
        public void ProfileRoundTripsThroughCsv()
        {
            var profile = new CsvProfile();
            profile["MainWindow.X"] = "12";
            // The value holds a comma and quotes, so reading it back tests the writer's quoting.
            profile["Title"] = "a, \"quoted\" value";
            var writer = new StringWriter();
            profile.Write(writer);

            var loaded = new CsvProfile();
            loaded.Read(new StringReader(writer.ToString()));
            Assert.Equal("12", loaded["MainWindow.X"]);
            Assert.Equal("a, \"quoted\" value", loaded["Title"]);
        }

        [Fact]
        public void PathIsMadeRelativeToItsDirectory()
        {
            Assert.Equal("c.png", PathHelper.MakeRelative(Path.Combine("a", "b", "c.png"), Path.Combine("a", "b")));
        }

        [Fact]
        public void SaveKeepsBackupsAndDeleteBackupsKeepsTheNewest()
        {
            // A fresh GUID-named directory keeps the test's files apart from anything else in the
            // temp folder.
            var directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            try
            {
                var path = Path.Combine(directory, "Main.csv");
                File.WriteAllText(path + ".20200101000000.bak", "old");
                File.WriteAllText(path + ".20210101000000.bak", "older");
                Assert.True(FileHelper.SaveText(path, writer => writer.Write("first")));
                Assert.True(FileHelper.SaveText(path, writer => writer.Write("second")));

                // Keeping 2 drops the backup whose suffix sorts lowest. That leaves the other
                // pre-made one and the new backup of the first save, which sorts last.
                FileHelper.DeleteBackups(path, 2);

                var backups = Directory.GetFiles(directory, "*.bak").OrderBy(x => x, StringComparer.Ordinal).ToArray();
                Assert.Equal(2, backups.Length);
                Assert.EndsWith(".20210101000000.bak", backups[0]);
                // TrimStart removes a byte order mark the writer may put first.
                Assert.Equal("first", File.ReadAllText(backups[1]).TrimStart('\uFEFF'));
                Assert.Equal("second", File.ReadAllText(path).TrimStart('\uFEFF'));
                // No temporary file with the $$$ extension remains after the saves.
                Assert.Empty(Directory.GetFiles(directory, "*.$$$"));
            }
            finally
            {
                // Runs even when an assertion fails, deleting the directory and everything in it.
                Directory.Delete(directory, true);
            }
        }
    }
}
