/*
 * Converts a Project to and from an XML document whose root is "pxrite-project". The root holds
 * palette, image and screen elements, with sprites and clips nested under screens and frames
 * nested under clips. Save builds the whole tree with the static ToElement overloads and writes it
 * indented with tabs. Load parses the text and rebuilds the model through the Read methods, which
 * add to Project as they go. References are stored as uuid attributes and resolved on load by
 * searching the lists already filled, so palettes must be read before images, and images before
 * screens. Binary data goes through the nested Util class as base-64, deflated when that is
 * shorter.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Ionic.Zlib;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite.Model {
    /// <summary>
    /// Provides XML read and write to Project instances.
    /// </summary>
    public class XmlProjectDocument : IProjectDocument {
        #region Public Properties

        /// <summary>
        /// Save writes this model and Load replaces it; the Read methods also look up palettes and
        /// images in it while loading.
        /// </summary>
        public Project Project { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Malformed XML, a DOCTYPE, or uuid and date text that does not parse throws. Incomplete
        /// elements are skipped instead, because each Read method returns null for them and the
        /// queries filter nulls out.
        /// </summary>
        public void Load(TextReader reader) {
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            // This is assigned before parsing, so if parsing throws or the root is absent, Project
            // is left as a new empty project rather than the previous one.
            this.Project = new Project();

            // Because DTDs are prohibited, a document containing a DOCTYPE makes the reader throw;
            // with no resolver, nothing external is fetched.
            var readerSettings = new XmlReaderSettings {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
            };
            XDocument doc;
            using (var xmlReader = XmlReader.Create(reader, readerSettings)) {
                doc = XDocument.Load(xmlReader);
            }
            var node = doc.Element("pxrite-project");
            if (node == null) {
                return;
            }

            // The order of the three loops matters: ReadImage resolves palettes against
            // Project.Palettes and ReadSprite resolves images against Project.Images, so each
            // lookup sees only what earlier loops added. Element order inside the file does not
            // matter.
            foreach (var palette in from x in node.Elements("palette")
                                    select ReadPalette(x) into x where x != null select x) {
                this.Project.Palettes.Add(palette);
            }
            foreach (var image in from x in node.Elements("image")
                                  select ReadImage(x) into x where x != null select x) {
                this.Project.Images.Add(image);
            }
            foreach (var screen in from x in node.Elements("screen")
                                   select ReadScreen(x) into x where x != null select x) {
                this.Project.Screens.Add(screen);
            }
        }

        /// <summary>
        /// Null items in any list are left out; unlike Load, nothing here replaces Project.
        /// </summary>
        public void Save(TextWriter writer) {
            if (writer == null) {
                throw new ArgumentNullException("writer");
            }

            // With no project, the writer is left untouched and not even an empty root is written.
            if (this.Project == null) {
                return;
            }

            var node = new XElement("pxrite-project");
            node.Add(from x in Project.Palettes where x != null select ToElement(x));
            node.Add(from x in Project.Images where x != null select ToElement(x));
            node.Add(from x in Project.Screens where x != null select ToElement(x));

            var settings = new XmlWriterSettings {
                Indent = true,
                IndentChars = "\t",
            };
            // Disposing the XmlWriter flushes it into the TextWriter, which stays open for the
            // caller.
            using (XmlWriter xmlWriter = XmlWriter.Create(writer, settings)) {
                var document = new XDocument(node);
                document.WriteTo(xmlWriter);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Writes metadata to the parent element. If the metadata is empty, no chnages to the parent element is done.
        /// </summary>
        /// <param name="parent">Parent element rto write the metadata.</param>
        /// <param name="info">Metadata to write.</param>
        private static void WriteInfo(XElement parent, Metadata info) {
            // Write UUID
            if (info.Uuid != Guid.Empty) {
                // Each field is written only when set, so ReadInfo must cope with any of these
                // children being absent.
                parent.Add(new XElement("uuid", info.Uuid));
            }

            // Write TimeCreated
            if (info.CreationTime != null) {
                // Normalize drops fractions of a second, so a time read back matches the saved one
                // only to the second.
                parent.Add(new XElement("time-created", Util.Normalize(info.CreationTime.Value)));
            }

            // Write TimeModified
            if (info.ModificationTime != null) {
                parent.Add(new XElement("time-modified", Util.Normalize(info.ModificationTime.Value)));
            }

            // Write Title
            if (!string.IsNullOrEmpty(info.Title)) {
                parent.Add(new XElement("title", info.Title));
            }
        }

        /// <summary>
        /// Every field is overwritten. Absent children give Guid.Empty for the uuid and null for
        /// the times and title.
        /// </summary>
        private static void ReadInfo(XElement parent, Metadata info) {
            info.Uuid = (Guid?)parent.Element("uuid") ?? Guid.Empty;
            info.CreationTime = (DateTime?)parent.Element("time-created");
            info.ModificationTime = (DateTime?)parent.Element("time-modified");
            info.Title = (string)parent.Element("title");
        }

        /// <summary>
        /// Colors are flattened to three bytes each in R, G, B order; alpha is not stored.
        /// </summary>
        private static XElement ToElement(ColorPalette palette) {
            var node = new XElement("palette");

            // Write the info
            WriteInfo(node, palette.Info);

            // Write the palette
            var colors = palette.CopyColors();
            // For example, 16 colors give 48 bytes, with color 5 at indexes 15, 16 and 17.
            byte[] data = new byte[3 * colors.Length];
            for (int i = 0; i < colors.Length; i++) {
                data[i * 3] = colors[i].R;
                data[i * 3 + 1] = colors[i].G;
                data[i * 3 + 2] = colors[i].B;
            }
            node.Add(Util.BytesToElement("colors", data));

            // Write background color index
            node.Add(new XElement("background-color-index", palette.BackgroundColorIndex));

            return node;
        }

        private static XElement ToElement(Image image) {
            var node = new XElement("image");

            // Write the info
            WriteInfo(node, image.Info);

            // Write the image size
            node.Add(Util.VectorToElement("size", image.Size));

            // Write the data
            node.Add(Util.BytesToElement("bitmap", image.Bitmap.CopyPixels()));

            // Write the reference to palette, only if set
            if (image.Palette != null) {
                // Only the palette's uuid is stored, so a palette that is not in Project.Palettes
                // is not linked again on reload.
                node.Add(Util.RefIdToElement("palette", image.Palette.Info.Uuid));
            }

            return node;
        }

        private static XElement ToElement(Screen screen) {
            var node = new XElement("screen");

            // Write the info
            WriteInfo(node, screen.Info);

            // Write the screen size
            node.Add(Util.VectorToElement("size", screen.Size));

            // Write the background color
            node.Add(new XElement("background-color", Rgba32Color.EncodeHexRgb(screen.BackgroundColor)));

            // Write the transparent background option
            node.Add(new XElement("transparent-background", screen.TransparentBackground));

            // Write sprites
            node.Add(from x in screen.Sprites where x != null select ToElement(x));

            // Write animation clips
            node.Add(from x in screen.Clips where x != null select ToElement(x));

            return node;
        }

        /// <summary>
        /// A sprite has no metadata of its own; its image reference is written unconditionally.
        /// </summary>
        private static XElement ToElement(Sprite sprite) {
            var node = new XElement("sprite");

            // Write the image reference
            node.Add(Util.RefIdToElement("image", sprite.Image.Info.Uuid));

            // Write the location
            node.Add(Util.VectorToElement("location", sprite.Location));

            // Write the palette reference, if any
            if (sprite.Palette != null) {
                node.Add(Util.RefIdToElement("palette", sprite.Palette.Info.Uuid));
            }

            // Write the transparent background
            node.Add(new XElement("transparent-background", sprite.TransparentBackground));

            return node;
        }

        private static XElement ToElement(AnimationClip clip) {
            var node = new XElement("clip");

            // Write info
            WriteInfo(node, clip.Info);

            // Write size
            node.Add(Util.VectorToElement("size", clip.Size));

            // Write frames
            node.Add(from x in clip.Frames where x != null select ToElement(x));

            return node;
        }

        /// <summary>
        /// LINQ to XML writes the duration in xs:duration form, for example 1.5 seconds as PT1.5S,
        /// which ReadClipFrame's TimeSpan? conversion parses back.
        /// </summary>
        private static XElement ToElement(AnimationClipFrame frame) {
            var node = new XElement("frame");

            // Write location
            node.Add(Util.VectorToElement("location", frame.Location));

            // Write duration
            node.Add(new XElement("duration", frame.Duration));

            return node;
        }

        /// <summary>
        /// Returns null when colors is missing, undecodable or not exactly 3 *
        /// ColorPalette.ColorCount bytes; Load then drops the palette.
        /// </summary>
        private ColorPalette ReadPalette(XElement element) {
            ColorPalette result = new ColorPalette();

            // Read the info
            ReadInfo(element, result.Info);

            // Read the colors
            byte[] colors = Util.ReadBytes(element.Element("colors"), 3 * ColorPalette.ColorCount);
            if (colors == null) {
                return null;
            }
            Rgba32Color[] rgbaColors = new Rgba32Color[ColorPalette.ColorCount];
            for (int i = 0; i < rgbaColors.Length; i++) {
                byte r = colors[i * 3];
                byte g = colors[i * 3 + 1];
                byte b = colors[i * 3 + 2];
                rgbaColors[i] = Rgba32Color.FromRgb(r, g, b);
            }
            // Next, a missing background index defaults to 0, and a larger stored number keeps
            // only its low byte, so 300 becomes 44.
            result.Fill(rgbaColors);

            // Read the background color index
            result.BackgroundColorIndex = (byte)((int?)element.Element("background-color-index") ?? 0);

            return result;
        }

        /// <summary>
        /// Returns null, dropping the image, when the size fails Bitmap.IsValidSize or the pixel
        /// data is missing or of the wrong length. A missing size reads as (0, 0) and goes through
        /// the same check.
        /// </summary>
        private Image ReadImage(XElement element) {
            // Read and assert size
            var size = Util.ReadVector(element.Element("size"));
            // The size must be valid before the Image is built, since the new bitmap's DataLength
            // is the length the data must match.
            if (!Bitmap.IsValidSize(size)) {
                return null;
            }

            // Create the image
            var result = new Image(size);

            // Read the info
            ReadInfo(element, result.Info);

            // Read the bitmap
            byte[] bitmap = Util.ReadBytes(element.Element("bitmap"), result.Bitmap.DataLength);
            if (bitmap == null) {
                return null;
            }
            result.Bitmap.Fill(bitmap);

            // Read the palette, if any
            Guid? paletteId = Util.ReadRefId(element.Element("palette"));
            // FirstOrDefault takes the first palette with a matching uuid, so with duplicate uuids
            // the earlier one wins. An unknown uuid leaves the image without a palette instead of
            // rejecting it.
            result.Palette = paletteId != null ? Project.Palettes.FirstOrDefault(x => x.Info.Uuid == paletteId.Value) : null;

            return result;
        }

        /// <summary>
        /// Returns null only for an invalid size; sprites and clips that fail are dropped one by
        /// one while the screen is kept.
        /// </summary>
        private Screen ReadScreen(XElement element) {
            // Read and assert size
            var size = Util.ReadVector(element.Element("size"));
            if (!Screen.IsValidSize(size)) {
                return null;
            }

            // Create the screen
            var result = new Screen(size);

            // Read the info
            ReadInfo(element, result.Info);

            // Read the background color
            result.BackgroundColor = Rgba32Color.DecodeHexRgb((string)element.Element("background-color"));

            // Read the transparent background option
            result.TransparentBackground = (bool?)element.Element("transparent-background") ?? false;

            // Read sprites
            foreach (var sprite in from x in element.Elements("sprite")
                                   select ReadSprite(x) into x
                                   where x != null select x) {
                result.Sprites.Add(sprite);
            }

            // Read animation clips
            foreach (var clip in from x in element.Elements("clip")
                                 select ReadClip(x, result) into x
                                 where x != null select x) {
                result.Clips.Add(clip);
            }

            return result;
        }

        /// <summary>
        /// The sprite is dropped when its image reference is missing or matches no loaded image. An
        /// unresolved palette only leaves Palette null.
        /// </summary>
        private Sprite ReadSprite(XElement element) {
            // Read the image reference
            Guid? imageId = Util.ReadRefId(element.Element("image"));
            if (imageId == null) {
                return null;
            }
            var image = Project.Images.FirstOrDefault(x => x.Info.Uuid == imageId.Value);
            if (image == null) {
                return null;
            }

            // Create the sprite
            var result = new Sprite(image);

            // Set the location
            result.Location = Util.ReadVector(element.Element("location"));

            // Read the palette, if any
            Guid? paletteId = Util.ReadRefId(element.Element("palette"));
            result.Palette = paletteId != null ? Project.Palettes.FirstOrDefault(x => x.Info.Uuid == paletteId.Value) : null;

            // Read the transparent background option
            result.TransparentBackground = (bool?)element.Element("transparent-background") ?? false;

            return result;
        }

        /// <summary>
        /// The clip size is checked with Screen.IsValidSize, the same rule as for screens.
        /// </summary>
        private AnimationClip ReadClip(XElement element, Screen owner) {
            // Read and assert the size
            var size = Util.ReadVector(element.Element("size"));
            if (!Screen.IsValidSize(size)) {
                return null;
            }

            // Create the clip
            var clip = new AnimationClip(owner, size);

            // Read the info
            ReadInfo(element, clip.Info);

            // Read frames
            foreach (var frame in from x in element.Elements("frame")
                                  select ReadClipFrame(x, clip) into x
                                  where x != null select x) {
                clip.Frames.Add(frame);
            }

            return clip;
        }

        /// <summary>
        /// Never returns null. A missing location becomes (0, 0) and a missing duration becomes
        /// zero.
        /// </summary>
        private AnimationClipFrame ReadClipFrame(XElement element, AnimationClip owner) {
            // Create the frame
            var result = new AnimationClipFrame(owner);

            // Read the location
            result.Location = Util.ReadVector(element.Element("location"));

            // Read the duration
            result.Duration = (TimeSpan?)element.Element("duration") ?? TimeSpan.Zero;

            return result;
        }

        #endregion

        #region Private Class

        private static class Util {
            /// <summary>
            /// Keeps Kind but drops anything below a second; for example, 10:15:30.750 becomes
            /// 10:15:30.000.
            /// </summary>
            public static DateTime Normalize(DateTime value) {
                return new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, value.Kind);
            }

            public static XElement BytesToElement(string name, byte[] value) {
                var node = new XElement(name);
                var tuple = EncodeBytes(value);
                // EncodeBytes returns the very same array when compression did not help, so this
                // reference comparison tells which form was chosen.
                string encoding = tuple.Item1 == value ? "base64" : "base64-deflate";
                node.SetAttributeValue("encoding", encoding);
                node.SetValue(tuple.Item2);
                return node;
            }

            public static XElement RefIdToElement(string name, Guid value) {
                var node = new XElement(name);
                node.SetAttributeValue("uuid", value);
                return node;
            }

            public static XElement VectorToElement(string name, Vector2I value) {
                // (0, 0) value is optimized to null element, meaning no value on read
                if (value == Vector2I.Zero) {
                    // Adding null to an XElement is ignored, so a zero vector leaves the child
                    // out, and ReadVector turns that absence back into (0, 0).
                    return null;
                }

                var node = new XElement(name);
                node.Add(new XElement("x", value.X));
                node.Add(new XElement("y", value.Y));
                return node;
            }

            public static byte[] ReadBytes(XElement element, int length) {
                if (element == null) {
                    return null;
                }

                // Assert the encoding
                string encoding = (string)element.Attribute("encoding");
                // A missing or empty encoding is treated as plain base-64; any other value must
                // start with "base64", ignoring case.
                if (!string.IsNullOrEmpty(encoding) && !encoding.StartsWith("base64", StringComparison.OrdinalIgnoreCase)) {
                    return null;
                }
                // Only "base64-deflate", in any case, means compressed, so "BASE64" or
                // "base64-other" is decoded uncompressed.
                bool isCompressed = string.Equals(encoding, "base64-deflate", StringComparison.OrdinalIgnoreCase);

                // Decode the data
                return DecodeBytes((string)element, length, isCompressed);
            }

            /// <summary>
            /// Returns null for a missing element or a missing uuid attribute; an attribute that is
            /// not a valid uuid makes the cast throw.
            /// </summary>
            public static Guid? ReadRefId(XElement element) {
                // Optimized to return (null) value if element is null
                if (element == null) {
                    return null;
                }

                // Return the "uuid" value
                return (Guid?)element.Attribute("uuid");

            }

            /// <summary>
            /// A missing x or y counts as 0, so an element with only x = 5 reads as (5, 0).
            /// </summary>
            public static Vector2I ReadVector(XElement element) {
                // Optimized to return (0, 0) if element is null
                if (element == null) {
                    return Vector2I.Zero;
                }

                int x = (int?)element.Element("x") ?? 0;
                int y = (int?)element.Element("y") ?? 0;
                return new Vector2I(x, y);
            }

            /// <summary>
            /// Deflates at the highest level and keeps the result only if it is strictly shorter.
            /// For example, 1000 bytes that deflate to 120 are stored as 120, while data that would
            /// grow stays as the original array.
            /// </summary>
            private static Tuple<byte[], string> EncodeBytes(byte[] value) {
                using (MemoryStream stream = new MemoryStream()) {
                    using (var ds = new DeflateStream(stream, CompressionMode.Compress, CompressionLevel.Level9)) {
                        ds.Write(value, 0, value.Length);
                        // Closing the deflate stream writes out its pending bytes; ToArray still
                        // works on the closed MemoryStream.
                        ds.Close();
                        stream.Close();
                        byte[] compressed = stream.ToArray();
                        byte[] actual = (compressed.Length < value.Length) ? compressed : value;
                        return new Tuple<byte[], string>(actual, Convert.ToBase64String(actual));
                    }
                }
            }

            /// <summary>
            /// Returns the bytes only when their final length equals length; empty text, invalid
            /// base-64 or a size mismatch give null.
            /// </summary>
            private static byte[] DecodeBytes(string value, int length, bool isCompressed) {
                // Assert not null value
                if (string.IsNullOrEmpty(value)) {
                    return null;
                }

                // Attempt to parse the base-64 encoded string
                byte[] data = null;
                try {
                    data = Convert.FromBase64String(value);
                }
                catch (FormatException) {
                    // Not base-64 encoded string
                }

                // Abort if no data is read
                if (data == null) {
                    return null;
                }

                // Decompress the data
                if (isCompressed) {
                    using (var stream = new MemoryStream(data))
                    using (var ds = new DeflateStream(stream, CompressionMode.Decompress)) {
                        // Abort if the data length is not the same as the uncompressed length
                        var buffer = new byte[length];
                        // A single Read is made, and only a read returning exactly length bytes
                        // replaces data; otherwise data keeps the decoded bytes and meets the
                        // length check below.
                        if (ds.Read(buffer, 0, buffer.Length) == length) {
                            data = buffer;
                        }
                    }
                }

                // Abort if no data is read
                if (data == null) {
                    return null;
                }

                // Abort if the data length does not match
                if (data.Length != length) {
                    // This also rejects uncompressed data of the wrong size, such as a bitmap
                    // whose byte count differs from its declared image size.
                    return null;
                }

                return data;
            }
        }

        #endregion
    }
}
