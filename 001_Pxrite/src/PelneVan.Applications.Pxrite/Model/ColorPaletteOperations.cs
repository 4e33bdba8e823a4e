namespace PelneVan.Applications.Pxrite.Model {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PelneVan.Core;
    using PelneVan.Media;
    using PelneVan.Operations;

    /// <summary>
    /// Set of methods that affect <see cref="T:PelneVan.Applications.Pxrite.Model.ColorPalette" /> object.
    /// </summary>
    public static class ColorPaletteOperations {
        /// <summary>
        /// Creates and returns operation that changes background color index of specified palette.
        /// </summary>
        /// <param name="palette">The palette to change.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="now">The date when image has been modified.</param>
        /// <returns>Undoable operation or null if operation could not be created.</returns>
        public static UndoableOperation SetBackgroundColorIndex(ColorPalette palette, byte newValue, DateTime now) {
            // Returns null instead of throwing; callers must treat null as nothing to do.
            if (palette == null)
                return null; // palette has not been specified.

            var oldValue = palette.BackgroundColorIndex;
            if (newValue == oldValue)
                return null; // the new value is as same as current value.

            // The change and the palette's modification time go into one macro so undo restores
            // both.
            var operation = new MacroOperation { Time = now };
            operation.Append(new UndoableOperation {
                ExecuteMethod = () => palette.BackgroundColorIndex = newValue,
                UndoMethod = () => palette.BackgroundColorIndex = oldValue
            });
            operation.Append(MetadataOperations.SetModificationTime(palette.Info, now));
            return operation;
        }

        /// <summary>
        /// Gets the operation for color of specified palette.
        /// </summary>
        /// <param name="palette">The palette.</param>
        /// <param name="index">The color index.</param>
        /// <param name="oldValue">The old color value.</param>
        /// <param name="newValue">The new color value.</param>
        /// <param name="now">The now date.</param>
        /// <returns>Operation.</returns>
        public static ColorOperation SetColor(ColorPalette palette, byte index, Rgba32Color oldValue, Rgba32Color newValue, DateTime now) {
            if (palette == null)
                return null; // palette has not been specified.

            var op = new ColorOperation(palette, index) {
                Time = now,
                OldValue = oldValue,
                NewValue = newValue
            };

            // These read op.NewValue and op.OldValue when run, so later changes to those
            // properties change what execute and undo apply.
            op.Append(new UndoableOperation {
                ExecuteMethod = () => palette.SetColor(index, op.NewValue),
                UndoMethod = () => palette.SetColor(index, op.OldValue)
            });
            op.Append(MetadataOperations.SetModificationTime(palette.Info, now));
            return op;
        }

        /// <summary>
        /// Creates and returns operation that changes index of specified color in specified palette.
        /// </summary>
        /// <param name="project">The <see cref="T:PelneVan.Applications.Pxrite.Model.Project" /> to change.</param>
        /// <param name="palette">The <see cref="T:PelneVan.Applications.Pxrite.Model.ColorPalette" />.</param>
        /// <param name="fromIndex">Index of the source color.</param>
        /// <param name="toIndex">Index of the destination.</param>
        /// <param name="now">The now.</param>
        /// <returns>
        /// Undoable operation or null if operation could not be created.
        /// </returns>
        public static UndoableOperation MoveColor(Project project, ColorPalette palette, byte fromIndex, byte toIndex, DateTime now) {
            if (project == null)
                return null; // project has not been specified.
            if (palette == null)
                return null; // palette has not been specified.
            if (fromIndex == toIndex)
                return null;

            // prepare translation map:
            var map = new ColorIndexMap();
            // New order: remove fromIndex and reinsert it at toIndex; map sends each old index to
            // its new position. Moving 1 to 3 gives order 0,2,3,1,4,… so map[1]=3, map[2]=1,
            // map[3]=2.
            var newOrder = new List<byte>(ColorPalette.ColorCount);
            newOrder.AddRange(Indices.ByteIndices());
            newOrder.RemoveAt(fromIndex);
            newOrder.Insert(toIndex, fromIndex);
            foreach (var i in Indices.ByteIndices()) {
                map[newOrder[i]] = i;
            }

            // prepare color list:
            var colors = new Rgba32Color[ColorPalette.ColorCount];
            foreach (var i in Indices.ByteIndices()) {
                // Each color moves to the slot its index moves to.
                colors[map[i]] = palette.GetColor(i);
            }

            return UpdateColors(project, palette, map, colors, now);
        }

        /// <summary>
        /// Creates and returns operation that removes all unused palette colors 
        /// in specified <see cref="T:PelneVan.Applications.Pxrite.Model.Project" /> bitmaps.
        /// </summary>
        /// <param name="project">The <see cref="T:PelneVan.Applications.Pxrite.Model.Project" /> to change.</param>
        /// <param name="palette">The <see cref="T:PelneVan.Applications.Pxrite.Model.ColorPalette" />.</param>
        /// <param name="now">The date when colors will be removed.</param>
        /// <returns>Undoable operation or null if operation could not be created.</returns>
        public static UndoableOperation RemoveUnusedColors(Project project, ColorPalette palette, DateTime now) {
            if (project == null)
                return null; // project has not been specified.
            if (palette == null)
                return null; // palette has not been specified.

            // prepare target color array:
            var colors = Enumerable.Repeat(Rgba32Colors.Black, ColorPalette.ColorCount).ToArray();

            // prepare color index map:
            var unused = project.FindUnusedColorIndices(palette).ToArray();
            var map = new ColorIndexMap();
            byte target = 0;
            var backgroundColorIndex = palette.BackgroundColorIndex;

            // the background color index is always kept, even when it is unused.
            // move indices to target:
            foreach (var i in Indices.ByteIndices().Where(i => (i == backgroundColorIndex) || (Array.BinarySearch(unused, i) < 0))) {
                map[i] = target;
                colors[target] = palette.GetColor(i);
                // target is a byte; if all 256 indices are kept it wraps to 0 after the last one,
                // when the loop is already done.
                target++;
            }

            // there are no colors to remove...
            if (colors.SequenceEqual<Rgba32Color>(Indices.ByteIndices().Select(i => palette.GetColor(i)))) {
                return null;
            }

            return UpdateColors(project, palette, map, colors, now);
        }

        /// <summary>
        /// Old and new pixels of every bitmap using the palette are captured now. Execute and undo
        /// copy these whole arrays back, and Bitmap.Fill throws if a bitmap's pixel count has
        /// changed since.
        /// </summary>
        private static UndoableOperation UpdateColors(Project project, ColorPalette palette, ColorIndexMap map, Rgba32Color[] newValue, DateTime now) {
            var oldValue = palette.CopyColors();
            var oldBackgroundColorIndex = palette.BackgroundColorIndex;
            // The background index follows its color to the new position.
            var newBackgroundColorIndex = map[palette.BackgroundColorIndex];

            // ToArray fixes the set of bitmaps at creation time; bitmaps given the palette later
            // are not remapped.
            var bitmaps = project.FindBitmaps(palette).ToArray();
            var oldPixelsMap = new Dictionary<Bitmap, byte[]>();
            var newPixelsMap = new Dictionary<Bitmap, byte[]>();
            foreach (var bitmap in bitmaps) {
                var oldPixels = bitmap.CopyPixels();
                oldPixelsMap.Add(bitmap, oldPixels);
                var newPixels = bitmap.CopyPixels();
                for (int i = 0; i < newPixels.Length; i++) {
                    newPixels[i] = map[oldPixels[i]];
                }
                newPixelsMap.Add(bitmap, newPixels);
            }

            Action<Rgba32Color[], byte, IDictionary<Bitmap, byte[]>> update = (colors, backgroundColorIndex, pixelsMap) => {
                palette.Fill(colors);
                palette.BackgroundColorIndex = backgroundColorIndex;
                foreach (var bitmap in bitmaps) {
                    bitmap.Fill(pixelsMap[bitmap]);
                }
            };

            var operation = new MacroOperation { Time = now };
            operation.Append(new UndoableOperation {
                ExecuteMethod = () => update(newValue, newBackgroundColorIndex, newPixelsMap),
                UndoMethod = () => update(oldValue, oldBackgroundColorIndex, oldPixelsMap)
            });
            operation.Append(MetadataOperations.SetModificationTime(palette.Info, now));
            return operation;
        }
    }
}
