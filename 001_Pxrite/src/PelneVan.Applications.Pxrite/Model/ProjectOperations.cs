/*
 * Builds undoable edits to a project of screens, images, color palettes, sprites, regions and
 * animation clips, and returns them without running them. Each method checks its inputs and
 * returns null when there is nothing to do. Otherwise it records what undo will need at build
 * time, such as old values, list indices and bitmap or region snapshots, in closures of an
 * UndoableOperation, or in several operations batched in a MacroOperation. Small list and focus
 * primitives are combined into the larger commands. Because indices are captured when an operation
 * is built, it must run against the state it was built from, with batched steps in their append
 * order.
 */
using System;
using PelneVan.Core;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PelneVan.Media;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.Model
{
    public static class ProjectOperations
    {
        /// <summary>
        /// Not anchored, so the greedy name group takes everything up to the last '*' followed by
        /// digits. For example, "a*1*2" gives name "a*1" and number "2". "Sky*3x" still matches,
        /// with name "Sky" and number "3".
        /// </summary>
        private static readonly Regex cloneTitleRegex =
            new Regex("(?<name>.+)\\*(?<number>[0-9]+)", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Returns the base name plus "*" and one more than the highest clone number already used
        /// by that base name in titles. Example: value "Sky*2" with titles {"Sky", "Sky*1",
        /// "Sky*4", "Other*9"} gives base "Sky", numbers 1 and 4, and the result "Sky*5". A value
        /// with no existing clones, such as "Tree", gives "Tree*1". A null or empty value, or null
        /// titles, gives null.
        /// </summary>
        public static string MakeCloneTitle(string value, IEnumerable<string> titles)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            if (titles == null)
                return null;

            var name = default(string);

            // A value that is already a clone title is reduced to its base name, so cloning
            // "Sky*2" numbers from "Sky" rather than producing "Sky*2*1".
            var match = cloneTitleRegex.Match(value);
            if (match.Success)
                name = match.Groups["name"].Value;

            if (string.IsNullOrEmpty(name))
                name = value;

            // Only titles whose base name matches exactly, with a case-sensitive ordinal
            // comparison, contribute a number. Non-matching titles become null and are filtered
            // out, so FirstOrDefault yields null when no clone exists yet.
            var number = titles
                .Where(x => !string.IsNullOrEmpty(x))
                .Select(x =>
                {
                    var titleMatch = cloneTitleRegex.Match(x);
                    if (titleMatch.Success && string.Equals(titleMatch.Groups["name"].Value, name, StringComparison.Ordinal))
                        return (int?)Serializer.DecodeInt32(titleMatch.Groups["number"].Value);
                    return null;
                })
                .Where(x => x.HasValue)
                .OrderByDescending(x => x)
                .FirstOrDefault();

            // A null highest number counts as 0, so the first clone is always "*1".
            return name + "*" + ((number ?? 0) + 1);
        }

        /// <summary>
        /// Chooses the palette an image will use from props. Without a palette in props, a fresh
        /// one is made with the default background color at index 0. The result is then cloned,
        /// with a new Uuid, the given creation time and a clone title, when props asks for a copy
        /// or when the palette is not already in the project. A returned palette that is not in
        /// project.Palettes is new, and the caller must insert it. Returns null only when project
        /// or props is null.
        /// </summary>
        public static ColorPalette MakePalette(this Project project, DateTime now, ImageProps props)
        {
            if (project == null)
                return null;

            if (props == null)
                return null;

            var result = props.Palette;

            // A palette built here is never in project.Palettes, so the check below always clones
            // it as well.
            if (result == null)
            {
                result = new ColorPalette();
                result.Info.Uuid = Guid.NewGuid();
                result.Info.CreationTime = now;
                result.SetColor(0, ColorPalette.DefaultBackgroundColor);
            }

            if (props.CopyPalette || result != null && !project.Palettes.Contains(result))
            {
                result = new ColorPalette(result);
                result.Info.Uuid = Guid.NewGuid();
                result.Info.CreationTime = now;
                // Titles are numbered against every palette title in the project. MakeCloneTitle
                // returns null when the source palette has no title.
                result.Info.Title = MakeCloneTitle(result.Info.Title, project.Palettes.Select(x => x.Info.Title));
            }

            return result;
        }

        /// <summary>
        /// Creates a 1024x1024 gray screen, a palette, a 32x32 image using that palette and one
        /// sprite showing the image. All of it is returned as one batch that inserts the four
        /// objects and then focuses and selects them.
        /// </summary>
        public static UndoableOperation NewDefaultScreen(this Project project, DateTime now)
        {
            if (project == null)
                return null;

            var screen = new Screen(new Vector2I(1024, 1024));
            screen.Info.Uuid = Guid.NewGuid();
            screen.Info.CreationTime = now;
            screen.Info.Title = "Default Screen";
            screen.BackgroundColor = Rgba32Colors.Gray;

            var palette = new ColorPalette();
            palette.Info.Uuid = Guid.NewGuid();
            palette.Info.CreationTime = now;
            palette.SetColor(0, ColorPalette.DefaultBackgroundColor);

            var image = new Image(new Vector2I(32, 32));
            image.Info.Uuid = Guid.NewGuid();
            image.Info.CreationTime = now;
            image.Info.Title = "Default Image";
            image.Palette = palette;

            var sprite = new Sprite(image);

            var result = new MacroOperation();
            result.Time = now;

            // Each insertion uses the list's current Count, so the new objects are appended at the
            // end. The indices are fixed now, so the lists must not change before the batch runs.
            // The screen is new, so its sprite index is 0.
            result.Append(InsertItem(project.Screens, project.Screens.Count, screen));
            result.Append(InsertItem(project.Palettes, project.Palettes.Count, palette));
            result.Append(InsertItem(project.Images, project.Images.Count, image));
            result.Append(InsertItem(screen.Sprites, screen.Sprites.Count, sprite));

            // Focus changes come after the insertions, so when the batch runs, each focused object
            // is already in its list.
            result.Append(SetFocusedScreen(project, screen));
            result.Append(SetFocusedPalette(project, palette));
            result.Append(SetFocusedImage(project, image));
            result.Append(ScreenOperations.SetFocusedSprite(screen, sprite));
            result.Append(ScreenOperations.SelectNewSprites(screen, new[] { sprite }));

            return result;
        }

        /// <summary>
        /// Adds an empty screen with the size and other properties in props and focuses it. Returns
        /// null when the size fails Screen.IsValidSize.
        /// </summary>
        public static UndoableOperation NewScreen(this Project project, DateTime now, ScreenProps props)
        {
            if (project == null)
                return null;

            if (props == null)
                return null;

            if (!Screen.IsValidSize(props.Size))
                return null;

            var screen = new Screen(props.Size);
            screen.Info.Uuid = Guid.NewGuid();
            screen.Info.CreationTime = now;
            // props.SetTo copies the remaining properties from props onto the screen after it gets
            // its Uuid and creation time.
            props.SetTo(screen);

            var result = new MacroOperation();
            result.Time = now;

            result.Append(InsertItem(project.Screens, project.Screens.Count, screen));

            result.Append(SetFocusedScreen(project, screen));

            return result;
        }

        /// <summary>
        /// Adds a new image, built from props, together with its palette, and places a sprite of it
        /// on the focused screen. Returns null for a null project, null props or an invalid bitmap
        /// size.
        /// </summary>
        public static UndoableOperation NewImage(this Project project, DateTime now, ImageProps props)
        {
            if (project == null)
                return null;

            if (props == null)
                return null;

            if (!Bitmap.IsValidSize(props.Size))
                return null;

            var image = new Image(props.Size);
            image.Info.Uuid = Guid.NewGuid();
            image.Info.CreationTime = now;
            props.SetTo(image);

            // project and props are both non-null here, so MakePalette returns a palette.
            var palette = project.MakePalette(now, props);
            // A palette that MakePalette had to create or clone is not in the project yet. Its
            // clone title is dropped, so the new palette starts untitled.
            var isNewPalette = !project.Palettes.Contains(palette);
            if (isNewPalette)
                palette.Info.Title = null;

            image.Palette = palette;
            // The new bitmap is filled with the palette's background color index, so the image
            // starts as solid background.
            image.Bitmap.Clear(palette.BackgroundColorIndex);

            var result = new MacroOperation();
            result.Time = now;

            // The palette is inserted before the image that refers to it. Focus moves to the
            // palette only when it is new.
            if (isNewPalette)
            {
                result.Append(InsertItem(project.Palettes, project.Palettes.Count, palette));
                result.Append(SetFocusedPalette(project, palette));
            }

            result.Append(InsertItem(project.Images, project.Images.Count, image));
            result.Append(SetFocusedImage(project, image));
            // InsertSprite returns null when no screen is focused. In that case the image is added
            // without a sprite.
            result.Append(InsertSprite(project, now, project.FocusedScreen, image));

            return result;
        }

        /// <summary>
        /// Moves the selected sprites, or the focused sprite, of the focused screen by delta.
        /// Animation clip frames that sit exactly under a moved sprite are moved too. Returns null
        /// when no screen is focused or when MoveLocation produces no operation.
        /// </summary>
        public static UndoableOperation MoveSprites(this Project project, DateTime now, Vector2I delta)
        {
            if (project == null)
                return null;

            var screen = project.FocusedScreen;
            if (screen == null)
                return null;

            var sprites = ScreenObjectOperations.ToArray<Sprite>(screen.SelectedOrFocusedSprites);
            var moveSprites = ScreenObjectOperations.MoveLocation(sprites, delta);

            if (moveSprites == null)
                return null;

            // A frame follows a sprite only when the frame picked at the sprite's location has the
            // same location and the same size, so frames that merely overlap the sprite stay where
            // they are.
            var frames = sprites.Select(x =>
            {
                var frame = ScreenHelper.PickFrame(project, x.Location);
                if (frame != null &&
                    frame.Location == x.Location &&
                    frame.Size == x.Size)
                    return frame;
                return null;
            });

            var moveFrames = ScreenObjectOperations.MoveLocation(ScreenObjectOperations.ToArray<AnimationClipFrame>(frames), delta);

            var result = new MacroOperation();
            result.Time = now;
            result.Append(moveSprites);
            result.Append(moveFrames);
            result.Append(MetadataOperations.SetModificationTime(screen.Info, now));

            return result;
        }

        #region List operations

        /// <summary>
        /// The index is captured now, and undo removes at that same index. Undo is exact only when
        /// the list is unchanged between execute and undo, except by operations that undo in
        /// reverse order. Returns null for a null list or a null item.
        /// </summary>
        public static UndoableOperation InsertItem<T>(IList<T> list, int index, T item) where T : class
        {
            if (list == null)
                return null;

            if (item == null)
                return null;

            return new UndoableOperation
            {
                ExecuteMethod = () => list.Insert(index, item),
                UndoMethod = () => list.RemoveAt(index),
            };
        }

        /// <summary>
        /// The item's index is looked up each time the operation executes, not when it is built.
        /// Several removals in one batch therefore stay correct even as earlier removals shift
        /// later items. If the item is missing, the stored index is -1, and both execute and undo
        /// do nothing.
        /// </summary>
        public static UndoableOperation RemoveItem<T>(IList<T> list, T item) where T : class
        {
            if (list == null)
                return null;

            if (item == null)
                return null;

            var index = -1;

            return new UndoableOperation
            {
                ExecuteMethod = () =>
                {
                    // The found index is kept in the closure, so undo reinserts the item at the
                    // exact position it was taken from.
                    if ((index = list.IndexOf(item)) >= 0)
                        list.RemoveAt(index);
                },
                UndoMethod = () =>
                {
                    if (index >= 0)
                        list.Insert(index, item);
                },
            };
        }

        /// <summary>
        /// Exchanges item with the element delta positions away, leaving everything in between in
        /// place. Example: in [A,B,C] with item A and delta 2, execute gives [C,B,A] and undo gives
        /// back [A,B,C]. Returns null when delta is 0, the item is missing or the target index
        /// falls outside the list.
        /// </summary>
        public static UndoableOperation SwapItem<T>(IList<T> list, T item, int delta) where T : class
        {
            if (list == null)
                return null;

            if (item == null)
                return null;

            if (delta == 0)
                return null;

            // The index and the bounds are checked once, here. Execute and undo assume the list
            // still has this layout.
            var oldIndex = list.IndexOf(item);

            if (oldIndex < 0)
                return null;

            if (oldIndex + delta < 0)
                return null;

            if (oldIndex + delta > list.Count - 1)
                return null;

            return new UndoableOperation
            {
                ExecuteMethod = () =>
                {
                    var tempItem = list[oldIndex + delta];
                    list[oldIndex] = tempItem;
                    list[oldIndex + delta] = item;
                },
                UndoMethod = () =>
                {
                    var tempItem = list[oldIndex];
                    list[oldIndex] = item;
                    list[oldIndex + delta] = tempItem;
                },
            };
        }

        /// <summary>
        /// Shifts every listed item by delta positions, one swap per item, keeping only items
        /// present in list and skipping duplicates. Example: in [A,B,C,D] with items {B,C} and
        /// delta +1, execute gives [A,D,B,C], and undo restores the original order. Returns null
        /// when delta is 0 or none of the items is in the list.
        /// </summary>
        public static UndoableOperation SwapItems<T>(IList<T> list, IEnumerable<T> items, int delta) where T : class
        {
            if (list == null)
                return null;

            if (items == null)
                return null;

            if (delta == 0)
                return null;

            // Old indices are recorded once, when the operation is built. Both execute and undo
            // work from them, so the list must be unchanged from that state when execute runs.
            var oldIndices = new Dictionary<T, int>();
            foreach (var item in items.Where(x => x != null))
            {
                var oldIndex = list.IndexOf(item);
                if (oldIndex >= 0 && !oldIndices.ContainsKey(item))
                    oldIndices.Add(item, oldIndex);
            }

            if (oldIndices.Count == 0)
                return null;

            return new UndoableOperation
            {
                ExecuteMethod = () =>
                {
                    // The item nearest the direction of travel moves first, so each later item
                    // swaps into a slot that item has already freed. In the example, C swaps with
                    // D first, then B swaps with D. An item whose target would fall outside the
                    // list is skipped.
                    var pairs = delta < 0 ?
                        oldIndices.OrderBy(pair => pair.Value) :
                        oldIndices.OrderByDescending(pair => pair.Value);

                    foreach (var pair in pairs)
                    {
                        if (0 <= pair.Value + delta && pair.Value + delta < list.Count)
                        {
                            var tempItem = list[pair.Value + delta];
                            list[pair.Value] = tempItem;
                            list[pair.Value + delta] = pair.Key;
                        }
                    }
                },
                UndoMethod = () =>
                {
                    // Undo walks the items in the opposite order, and each swap puts the item back
                    // at its old index. In the example, B returns first ([A,B,D,C]), then C
                    // ([A,B,C,D]).
                    var pairs = delta < 0 ?
                        oldIndices.OrderByDescending(pair => pair.Value) :
                        oldIndices.OrderBy(pair => pair.Value);

                    foreach (var pair in pairs)
                    {
                        if (0 <= pair.Value + delta && pair.Value + delta < list.Count)
                        {
                            var tempItem = list[pair.Value];
                            list[pair.Value] = pair.Key;
                            list[pair.Value + delta] = tempItem;
                        }
                    }
                },
            };
        }

        /// <summary>
        /// Moves the items, as a block in their given order, to the position index, which is
        /// clamped to the list's range. Returns null when nothing is given or when the move would
        /// leave the list unchanged.
        /// </summary>
        public static UndoableOperation MoveItems<T>(IList<T> list, IEnumerable<T> items, int index) where T : class
        {
            if (list == null)
                return null;

            if (items == null)
                return null;

            var itemsCopy = items.ToArray();
            if (itemsCopy.Length == 0)
                return null;

            // For an empty list, Count - 1 is -1, and the clamp yields 0.
            var clampedIndex = Math.Max(0, Math.Min(index, list.Count - 1));
            var insertIndex = clampedIndex;

            // insertIndex is adjusted for the items that sit at or before the target, because
            // removing them shifts the target left.
            var oldIndices = new int[itemsCopy.Length];
            for (var i = 0; i < itemsCopy.Length; i++)
            {
                if ((oldIndices[i] = list.IndexOf(itemsCopy[i])) <= clampedIndex)
                    insertIndex--;
            }
            // When any item came from at or before the target, the block lands after the element
            // that was at index. Otherwise it lands before it. Example: [A,B,C,D,E] with items
            // {A,B} and index 3 gives insertIndex 3-2+1 = 2, and the result is [C,D,A,B,E]. Items
            // {D} with index 1 keep insertIndex 1, and the result is [A,D,B,C,E].
            if (insertIndex < clampedIndex)
                insertIndex++;

            // The insertion is shared by the preview and by execute, so both build the same order.
            Action<IList<T>> insert = x =>
            {
                var j = 0;
                foreach (var item in itemsCopy)
                {
                    x.Insert(insertIndex + j, item);
                    j++;
                }
            };

            // The move is rehearsed on a copy, and the method returns null when the result matches
            // the current list, so moves with no effect do not create undo entries.
            var preview = list.Where(x => !itemsCopy.Contains(x)).ToList();
            insert(preview);
            if (preview.SequenceEqual(list))
                return null;

            return new UndoableOperation
            {
                ExecuteMethod = () =>
                {
                    // Indices are removed from highest to lowest, so each removal leaves the lower
                    // indices still to be removed in place.
                    foreach (var y in oldIndices.OrderByDescending(x => x))
                        list.RemoveAt(y);
                    insert(list);
                },
                UndoMethod = () =>
                {
                    // Undo first removes the inserted block from its end backward. It then
                    // reinserts the items in ascending order of their old indices, so each one
                    // lands in its original slot. In the example, A goes back to 0 and then B to
                    // 1.
                    for (var i = insertIndex + itemsCopy.Length - 1; i >= insertIndex; i--)
                        list.RemoveAt(i);
                    foreach (var i in Enumerable.Range(0, itemsCopy.Length).OrderBy(x => oldIndices[x]))
                        list.Insert(oldIndices[i], itemsCopy[i]);
                },
            };
        }

        /// <summary>
        /// Returns null for an already empty list, so clearing does not create an empty undo step.
        /// Undo restores the earlier contents through UpdateList.
        /// </summary>
        public static UndoableOperation ClearList<T>(IList<T> list) where T : class
        {
            if (list == null)
                return null;

            if (list.Count == 0)
                return null;

            return UpdateList(list, null);
        }

        /// <summary>
        /// Replaces the list's contents with newList, or clears it when newList is null. The old
        /// contents are snapshotted now. newList is read only when execute runs, so changes made to
        /// it before then are included.
        /// </summary>
        public static UndoableOperation UpdateList<T>(IList<T> list, IList<T> newList) where T : class
        {
            if (list == null)
                return null;

            // The copy is needed because execute clears the very list object, and undo must refill
            // it afterward.
            var oldList = list.ToArray();

            return new UndoableOperation
            {
                ExecuteMethod = () =>
                {
                    list.Clear();
                    if (newList != null)
                    {
                        foreach (var item in newList)
                            list.Add(item);
                    }
                },
                UndoMethod = () =>
                {
                    list.Clear();
                    foreach (var item in oldList)
                        list.Add(item);
                },
            };
        }

        #endregion

        #region Project operations

        /// <summary>
        /// Changes the project's focused palette and restores the previous one on undo. The old
        /// value is captured at build time, and the method returns null when the focus would not
        /// change. The two following focus setters work the same way for images and screens.
        /// </summary>
        public static UndoableOperation SetFocusedPalette(Project project, ColorPalette newPalette)
        {
            if (project == null)
                return null;

            var oldPalette = project.FocusedPalette;

            if (oldPalette == newPalette)
                return null;

            return new UndoableOperation
            {
                ExecuteMethod = () => project.FocusedPalette = newPalette,
                UndoMethod = () => project.FocusedPalette = oldPalette,
            };
        }

        public static UndoableOperation SetFocusedImage(Project project, Image newImage)
        {
            if (project == null)
                return null;

            var oldImage = project.FocusedImage;

            if (oldImage == newImage)
                return null;

            return new UndoableOperation
            {
                ExecuteMethod = () => project.FocusedImage = newImage,
                UndoMethod = () => project.FocusedImage = oldImage,
            };
        }

        public static UndoableOperation SetFocusedScreen(Project project, Screen newScreen)
        {
            if (project == null)
                return null;

            var oldScreen = project.FocusedScreen;

            if (oldScreen == newScreen)
                return null;

            return new UndoableOperation
            {
                ExecuteMethod = () => project.FocusedScreen = newScreen,
                UndoMethod = () => project.FocusedScreen = oldScreen,
            };
        }

        /// <summary>
        /// Adds external images, each with its own palette, to the project, focuses the first image
        /// and its palette, and lays out a sprite for each image on the focused screen. Images that
        /// are null, have no palette, are already in the project or have a palette already in the
        /// project are skipped. Returns null if none remain.
        /// </summary>
        public static UndoableOperation ImportImages(this Project project, DateTime now, IEnumerable<Image> images)
        {
            if (project == null)
                return null;

            if (images == null)
                return null;

            var items = images.Where(x =>
                x != null &&
                x.Palette != null &&
                !project.Images.Contains(x) &&
                !project.Palettes.Contains(x.Palette)).ToArray();

            if (items.Length == 0)
                return null;

            var paletteIndex = project.Palettes.Count;
            var imageIndex = project.Images.Count;

            var result = new MacroOperation();
            result.Time = now;

            foreach (var item in items)
            {
                // The Uuids are replaced immediately, when the operation is built, and undo does
                // not revert them. Each palette's creation and modification times are copied from
                // its image.
                item.Info.Uuid = Guid.NewGuid();
                item.Palette.Info.Uuid = Guid.NewGuid();
                item.Palette.Info.CreationTime = item.Info.CreationTime;
                item.Palette.Info.ModificationTime = item.Info.ModificationTime;
                // Each palette is inserted just before its image. The two running indices keep
                // every item appended at the end, in input order.
                result.Append(InsertItem(project.Palettes, paletteIndex, item.Palette));
                paletteIndex++;
                result.Append(InsertItem(project.Images, imageIndex, item));
                imageIndex++;
            }

            result.Append(SetFocusedPalette(project, items.First().Palette));
            result.Append(SetFocusedImage(project, items.First()));

            var screen = project.FocusedScreen;

            if (screen != null)
            {
                // Sprites are laid out left to right in a row, starting at NewSpriteLocation, each
                // one the previous sprite's width further right. Example: widths 16 and 32
                // starting at (10,20) give (10,20) and (26,20).
                var location = project.NewSpriteLocation;
                // ToArray runs the lambda exactly once. That fixes the layout, which relies on the
                // shared location variable, and it makes the inserted and selected sprites the
                // same instances.
                var sprites = items.Select(x =>
                {
                    var sprite = new Sprite(x);
                    sprite.Location = location;
                    location += new Vector2I(sprite.Size.X, 0);
                    return sprite;
                }).ToArray();
                var spriteIndex = screen.Sprites.Count;
                foreach (var sprite in sprites)
                {
                    result.Append(InsertItem(screen.Sprites, spriteIndex, sprite));
                    spriteIndex++;
                }

                result.Append(MetadataOperations.SetModificationTime(screen.Info, now));
                result.Append(ScreenOperations.SetFocusedSprite(screen, sprites.First()));
                result.Append(ScreenOperations.SelectNewSprites(screen, sprites));
            }

            return result;
        }

        #endregion

        #region Tools

        /// <summary>
        /// Copies the pixels of source inside bounds onto target at the same location and updates
        /// the image's modification time. Undo pastes back the pixels that were there before and
        /// the old time.
        /// </summary>
        public static UndoableOperation Draw(this Project project, DateTime now, Image target, Bitmap source, Rect2I bounds)
        {
            if (project == null)
                return null;

            if (target == null)
                return null;

            if (source == null)
                return null;

            // Both bitmaps are snapshotted when the operation is built. Later edits to source or
            // target do not change what redo and undo paste. If either copy of bounds yields null,
            // no operation is made.
            var oldCopy = target.Bitmap.Copy(bounds);
            if (oldCopy == null)
                return null;

            var newCopy = source.Copy(bounds);
            if (newCopy == null)
                return null;

            var oldTime = target.Info.ModificationTime;

            return new UndoableOperation
            {
                ExecuteMethod = () =>
                {
                    target.Bitmap.Paste(bounds.Location, newCopy, new Rect2I(newCopy.Size));
                    target.Info.ModificationTime = now;
                },
                UndoMethod = () =>
                {
                    target.Bitmap.Paste(bounds.Location, oldCopy, new Rect2I(oldCopy.Size));
                    target.Info.ModificationTime = oldTime;
                },
            };
        }

        #endregion

        #region Data operations

        /// <summary>
        /// Applies new palette properties, with one step for the change and one for the
        /// modification time. Returns null when props already match the palette.
        /// </summary>
        public static UndoableOperation UpdatePalette(this Project project, DateTime now, ColorPalette palette, ColorPaletteProps props)
        {
            if (project == null)
                return null;

            if (palette == null)
                return null;

            if (props == null)
                return null;

            // The current state is read into a fresh props object, so undo has a full snapshot to
            // restore.
            var oldProps = new ColorPaletteProps();
            oldProps.GetFrom(palette);
            if (oldProps.IsEqualTo(props))
                return null;

            // The caller's props are copied so that later edits to them do not change what redo
            // applies.
            var newProps = props.Copy();

            var result = new MacroOperation();
            result.Time = now;

            result.Append(new UndoableOperation
            {
                ExecuteMethod = () => newProps.SetTo(palette),
                UndoMethod = () => oldProps.SetTo(palette),
            });

            result.Append(MetadataOperations.SetModificationTime(palette.Info, now));

            return result;
        }

        /// <summary>
        /// Applies new screen properties, keeping the modification time in the same operation so
        /// that undo restores the exact old time. Returns null for an invalid size or unchanged
        /// properties.
        /// </summary>
        public static UndoableOperation UpdateScreen(this Project project, DateTime now, Screen screen, ScreenProps props)
        {
            if (project == null)
                return null;

            if (screen == null)
                return null;

            if (props == null)
                return null;

            if (!Screen.IsValidSize(props.Size))
                return null;

            var oldProps = new ScreenProps();
            oldProps.GetFrom(screen);
            if (oldProps.IsEqualTo(props))
                return null;

            var newProps = props.Copy();

            var oldTime = screen.Info.ModificationTime;

            return new UndoableOperation
            {
                Time = now,
                ExecuteMethod = () =>
                {
                    newProps.SetTo(screen);
                    screen.Info.ModificationTime = now;
                },
                UndoMethod = () =>
                {
                    oldProps.SetTo(screen);
                    screen.Info.ModificationTime = oldTime;
                },
            };
        }

        /// <summary>
        /// Applies new image properties, which can resize the image or give it a different palette.
        /// Returns null for an invalid size or unchanged properties.
        /// </summary>
        public static UndoableOperation UpdateImage(this Project project, DateTime now, Image image, ImageProps props)
        {
            if (project == null)
                return null;

            if (image == null)
                return null;

            if (props == null)
                return null;

            if (!Bitmap.IsValidSize(props.Size))
                return null;

            var oldProps = new ImageProps();
            oldProps.GetFrom(image);
            if (oldProps.IsEqualTo(props))
                return null;

            var newProps = props.Copy();

            var oldTime = image.Info.ModificationTime;

            // The palette in props goes through the same choice as for a new image. A requested
            // copy, or a palette not yet in the project, becomes a new palette, which is inserted
            // and focused below.
            newProps.Palette = project.MakePalette(now, newProps);
            if (newProps.Palette == null)
                return null;

            // When either dimension shrinks, resizing can discard pixels and region data. The full
            // bitmap and region are snapshotted first, so undo can restore them. Example: going
            // from 32x32 to 16x32 shrinks X, so a copy is taken. Going from 32x32 to 64x64 takes
            // none.
            var isLackingImageSize = newProps.Size.X < oldProps.Size.X || newProps.Size.Y < oldProps.Size.Y;
            var oldBitmapCopy = isLackingImageSize ? image.Bitmap.Copy(new Rect2I(image.Size)) : null;
            var oldRegionCopy = isLackingImageSize && image.Region != null ? image.Region.Copy() : null;

            var result = new MacroOperation();
            result.Time = now;

            if (!project.Palettes.Contains(newProps.Palette))
            {
                result.Append(InsertItem(project.Palettes, project.Palettes.Count, newProps.Palette));
                result.Append(SetFocusedPalette(project, newProps.Palette));
            }

            result.Append(new UndoableOperation
            {
                ExecuteMethod = () =>
                {
                    newProps.SetTo(image);
                    image.Info.ModificationTime = now;
                },
                UndoMethod = () =>
                {
                    oldProps.SetTo(image);
                    // oldProps.SetTo runs first and restores the old size. The saved pixels and
                    // region are then drawn back into the restored image.
                    if (oldBitmapCopy != null)
                        image.Bitmap.Paste(Vector2I.Zero, oldBitmapCopy, new Rect2I(oldBitmapCopy.Size));
                    if (oldRegionCopy != null)
                        image.Region.Draw(oldRegionCopy);
                    image.Info.ModificationTime = oldTime;
                },
            });

            return result;
        }

        /// <summary>
        /// Clears the image's selection region. Undo reattaches the same region object. Returns
        /// null when the image has no region.
        /// </summary>
        public static UndoableOperation DeselectRegion(DateTime now, Image image)
        {
            if (image == null)
                return null;

            var region = image.Region;
            if (region == null)
                return null;

            return new UndoableOperation
            {
                Time = now,
                ExecuteMethod = () => image.Region = null,
                UndoMethod = () => image.Region = region,
            };
        }

        /// <summary>
        /// Undo repeats the same Invert call, so this relies on a second inversion of the region
        /// restoring the original. Returns null when the image has no region.
        /// </summary>
        public static UndoableOperation InvertRegion(DateTime now, Image image)
        {
            if (image == null)
                return null;

            var region = image.Region;
            if (region == null)
                return null;

            return new UndoableOperation
            {
                Time = now,
                ExecuteMethod = () => region.Invert(),
                UndoMethod = () => region.Invert(),
            };
        }

        /// <summary>
        /// Draws source onto target. Both are snapshotted at build time, so undo draws back the old
        /// contents, and later changes to source do not affect redo.
        /// </summary>
        public static UndoableOperation UpdateRegion(this Project project, DateTime now, Region target, Region source)
        {
            if (project == null)
                return null;

            if (target == null)
                return null;

            if (source == null)
                return null;

            var oldCopy = target.Copy();
            var newCopy = source.Copy();

            return new UndoableOperation
            {
                Time = now,
                ExecuteMethod = () => target.Draw(newCopy),
                UndoMethod = () => target.Draw(oldCopy),
            };
        }

        #endregion

        #region Move to Sprite Helper

        /// <summary>
        /// Places a new sprite of the image at the project's NewSpriteLocation on the given screen,
        /// then makes it the focused sprite and the only new selection. Returns null when screen or
        /// image is null.
        /// </summary>
        public static UndoableOperation InsertSprite(this Project project, DateTime now, Screen screen, Image image)
        {
            if (project == null)
                return null;

            if (screen == null)
                return null;

            if (image == null)
                return null;

            var sprite = new Sprite(image);
            sprite.Location = project.NewSpriteLocation;

            var result = new MacroOperation();
            result.Time = now;
            result.Append(InsertItem(screen.Sprites, screen.Sprites.Count, sprite));
            result.Append(MetadataOperations.SetModificationTime(screen.Info, now));
            result.Append(ScreenOperations.SetFocusedSprite(screen, sprite));
            result.Append(ScreenOperations.SelectNewSprites(screen, new[] { sprite }));

            return result;
        }

        /// <summary>
        /// Copies the selected sprites, or the focused sprite, of the focused screen, shifts the
        /// copies right past the originals, and appends, focuses and selects them.
        /// </summary>
        public static UndoableOperation DuplicateSelectedSprites(this Project project, DateTime now)
        {
            if (project == null)
                return null;

            var screen = project.FocusedScreen;
            if (screen == null)
                return null;

            // Distinct keeps a sprite that is both selected and focused from being copied twice.
            var items = screen.SelectedOrFocusedSprites.Where(x => x != null).Distinct().ToArray();
            if (items.Length == 0)
                return null;

            var newSprites = items.Select(x => x.CreateCopy()).ToArray();

            // The offset is measured on the copies before they are shifted, when they still sit
            // where the originals do.
            var delta = GetNewSpriteLocationDelta(newSprites);
            foreach (var item in newSprites)
                item.Location += delta;

            var result = new MacroOperation();
            result.Time = now;

            var itemIndex = screen.Sprites.Count;

            foreach (var item in newSprites)
            {
                result.Append(InsertItem(screen.Sprites, itemIndex, item));
                itemIndex++;
            }

            result.Append(MetadataOperations.SetModificationTime(screen.Info, now));
            result.Append(ScreenOperations.SetFocusedSprite(screen, newSprites.First()));
            result.Append(ScreenOperations.SelectNewSprites(screen, newSprites));

            return result;
        }

        /// <summary>
        /// Returns the horizontal width that the group spans, from its leftmost left edge to its
        /// rightmost right edge. Example: sprites at x=10 (width 20) and x=40 (width 8) give 48-10
        /// = 38, so the copies start right after the rightmost original. First throws on an empty
        /// sequence, so callers check for at least one sprite.
        /// </summary>
        private static Vector2I GetNewSpriteLocationDelta(IEnumerable<Sprite> sprites)
        {
            var min = sprites.OrderBy(x => x.Location.X).First();
            var max = sprites.OrderBy(x => x.Location.X + x.Size.X).Last();
            return new Vector2I((max.Location.X + max.Size.X) - min.Location.X, 0);
        }

        /// <summary>
        /// Pastes copies of sprites into the focused screen. Their relative layout is kept, and the
        /// group is moved so that its top-left corner lands on NewSpriteLocation. Returns null when
        /// nothing usable is given.
        /// </summary>
        public static UndoableOperation PasteSprites(this Project project, DateTime now, IEnumerable<Sprite> source)
        {
            if (project == null)
                return null;

            if (source == null)
                return null;

            var screen = project.FocusedScreen;
            if (screen == null)
                return null;

            var sprites = source.Where(x => x != null).ToArray();
            if (sprites.Length == 0)
                return null;

            // Every image the pasted sprites use must already be in this project, so sprites
            // copied from another project are rejected instead of pointing at foreign images.
            if (!sprites.Select(x => x.Image).Distinct().All(x => project.Images.Contains(x)))
                return null;

            // The sprites' own palettes and their images' palettes, ignoring nulls, must all be in
            // this project too.
            var spritePalettes = sprites.Select(x => x.Palette);
            var imagePalettes = sprites.Select(x => x.Image.Palette);
            if (!spritePalettes.Concat(imagePalettes).Where(x => x != null).Distinct().All(x => project.Palettes.Contains(x)))
                return null;

            var newSprites = sprites.Select(x => x.CreateCopy()).ToArray();

            // The minimum X and the minimum Y are taken independently, and can come from different
            // sprites. Example: sprites at (50,70) and (80,60) give delta (50,60), which moves
            // them to (0,10) and (30,0) before NewSpriteLocation is added.
            var minX = newSprites.OrderBy(sprite => sprite.Location.X).Select(sprite => sprite.Location.X).First();
            var minY = newSprites.OrderBy(sprite => sprite.Location.Y).Select(sprite => sprite.Location.Y).First();

            var delta = new Vector2I(minX, minY);
            foreach (var item in newSprites)
            {
                item.Location -= delta;
                item.Location += project.NewSpriteLocation;
            }

            var result = new MacroOperation();
            result.Time = now;

            var itemIndex = screen.Sprites.Count;

            foreach (var item in newSprites)
            {
                result.Append(InsertItem(screen.Sprites, itemIndex, item));
                itemIndex++;
            }

            result.Append(MetadataOperations.SetModificationTime(screen.Info, now));
            result.Append(ScreenOperations.SetFocusedSprite(screen, newSprites.First()));
            result.Append(ScreenOperations.SelectNewSprites(screen, newSprites));

            return result;
        }

        #endregion

        #region Delete/Duplicate in Explorer

        /// <summary>
        /// Removes a palette that nothing in the project uses and clears the focus if that palette
        /// was focused. Undo reinserts it at its old index and restores the previous focus. Returns
        /// null when the palette is in use or not in the project.
        /// </summary>
        public static UndoableOperation DeletePalette(this Project project, DateTime now, ColorPalette palette)
        {
            if (project == null)
                return null;

            if (palette == null)
                return null;

            if (project.IsUsed(palette))
                return null;

            var oldPaletteIndex = project.Palettes.IndexOf(palette);
            if (oldPaletteIndex < 0)
                return null;

            var oldFocusedPalette = project.FocusedPalette;
            // Deleting any other palette leaves the focus where it was.
            var newFocusedPalette = palette == oldFocusedPalette ? null : oldFocusedPalette;

            return new UndoableOperation
            {
                Time = now,
                ExecuteMethod = () =>
                {
                    project.Palettes.RemoveAt(oldPaletteIndex);
                    project.FocusedPalette = newFocusedPalette;
                },
                UndoMethod = () =>
                {
                    project.Palettes.Insert(oldPaletteIndex, palette);
                    project.FocusedPalette = oldFocusedPalette;
                },
            };
        }

        /// <summary>
        /// Removes an image only when no sprite in the project refers to it. Index and focus are
        /// handled as in DeletePalette.
        /// </summary>
        public static UndoableOperation DeleteImage(this Project project, DateTime now, Image image)
        {
            if (project == null)
                return null;

            if (image == null)
                return null;

            if (project.FindSprites(image).Any())
                return null;

            var oldImageIndex = project.Images.IndexOf(image);
            if (oldImageIndex < 0)
                return null;

            var oldFocusedImage = project.FocusedImage;
            var newFocusedImage = image == oldFocusedImage ? null : oldFocusedImage;

            return new UndoableOperation
            {
                Time = now,
                ExecuteMethod = () =>
                {
                    project.Images.RemoveAt(oldImageIndex);
                    project.FocusedImage = newFocusedImage;
                },
                UndoMethod = () =>
                {
                    project.Images.Insert(oldImageIndex, image);
                    project.FocusedImage = oldFocusedImage;
                },
            };
        }

        /// <summary>
        /// Removes a screen, with no usage check, and drops the focus if that screen was focused.
        /// Undo reinserts it at its old index and restores the previous focus.
        /// </summary>
        public static UndoableOperation DeleteScreen(this Project project, DateTime now, Screen screen)
        {
            if (project == null)
                return null;

            if (screen == null)
                return null;

            var oldScreenIndex = project.Screens.IndexOf(screen);
            if (oldScreenIndex < 0)
                return null;

            var oldFocusedScreen = project.FocusedScreen;
            var newFocusedScreen = screen == oldFocusedScreen ? null : oldFocusedScreen;

            return new UndoableOperation
            {
                Time = now,
                ExecuteMethod = () =>
                {
                    project.Screens.RemoveAt(oldScreenIndex);
                    project.FocusedScreen = newFocusedScreen;
                },
                UndoMethod = () =>
                {
                    project.Screens.Insert(oldScreenIndex, screen);
                    project.FocusedScreen = oldFocusedScreen;
                },
            };
        }

        /// <summary>
        /// Gives each selected or focused sprite its own copy of its image, with a new Uuid,
        /// creation time and clone title. It then adds copies of the sprites that use the new
        /// images, shifted right past the originals, and focuses and selects those sprites.
        /// </summary>
        public static UndoableOperation DuplicateSelectedImages(this Project project, DateTime now)
        {
            if (project == null)
                return null;

            var screen = project.FocusedScreen;
            if (screen == null)
                return null;

            var sprites = screen.SelectedOrFocusedSprites.Where(x => x != null).Distinct().ToArray();
            if (sprites.Length == 0)
                return null;

            var imageTitles = project.Images.Select(x => x.Info.Title).ToList();
            var copiedImages = new Dictionary<Sprite, Image>();

            // Two selected sprites that share one image still get separate image copies, because
            // copies are made per sprite.
            var newImages = sprites.Select(sprite =>
            {
                var copiedImage = sprite.Image.CreateCopy();
                copiedImage.Info.Uuid = Guid.NewGuid();
                copiedImage.Info.CreationTime = now;
                // Each new title is added to the working list, so later clones of the same base
                // get higher numbers. Example: with "Tree" existing and two sprites showing it,
                // the copies become "Tree*1" and then "Tree*2".
                copiedImage.Info.Title = ProjectOperations.MakeCloneTitle(sprite.Image.Info.Title, imageTitles);
                imageTitles.Add(copiedImage.Info.Title);
                copiedImages.Add(sprite, copiedImage);
                return copiedImage;
            }).ToArray();

            // The earlier ToArray filled copiedImages, so every sprite can be looked up here.
            var newSprites = sprites.Select(x => x.CreateCopy(copiedImages[x])).ToArray();

            var delta = GetNewSpriteLocationDelta(newSprites);
            foreach (var item in newSprites)
                item.Location += delta;

            var result = new MacroOperation();
            result.Time = now;

            // The images are appended before the sprites that refer to them.
            var imageIndex = project.Images.Count;
            var spriteIndex = screen.Sprites.Count;

            foreach (var item in newImages)
            {
                result.Append(InsertItem(project.Images, imageIndex, item));
                imageIndex++;
            }

            foreach (var item in newSprites)
            {
                result.Append(InsertItem(screen.Sprites, spriteIndex, item));
                spriteIndex++;
            }

            result.Append(MetadataOperations.SetModificationTime(screen.Info, now));
            result.Append(ScreenOperations.SetFocusedSprite(screen, newSprites.First()));
            result.Append(ScreenOperations.SelectNewSprites(screen, newSprites));

            return result;
        }

        #endregion

        #region Delete in Sprites

        /// <summary>
        /// Removes the selected sprites, or the focused sprite, from the focused screen, drops a
        /// focus that pointed at a removed sprite, and empties the selection.
        /// </summary>
        public static UndoableOperation DeleteSelectedSprites(this Project project, DateTime now)
        {
            if (project == null)
                return null;

            var screen = project.FocusedScreen;
            if (screen == null)
                return null;

            var sprites = screen.SelectedOrFocusedSprites.Where(x => x != null).Distinct().ToArray();
            if (sprites.Length == 0)
                return null;

            // The focus is kept only when the focused sprite is not one of those being deleted.
            var focusedSprite = sprites.Any(x => x == screen.FocusedSprite) ? null : screen.FocusedSprite;

            var result = new MacroOperation();
            result.Time = now;

            // One RemoveItem per sprite. Each finds its index when it runs, so earlier removals in
            // the batch do not invalidate later ones.
            result.Append(sprites.Select(x => RemoveItem(screen.Sprites, x)));
            result.Append(MetadataOperations.SetModificationTime(screen.Info, now));
            result.Append(ScreenOperations.SetFocusedSprite(screen, focusedSprite));
            result.Append(ClearList(screen.SelectedSprites));

            return result;
        }

        #endregion

        #region Background filling in Sprite

        /// <summary>
        /// Sets TransparentBackground on the selected sprites, or on the focused sprite, of the
        /// focused screen.
        /// </summary>
        public static UndoableOperation SetTransparentBackground(this Project project, DateTime now, bool newValue)
        {
            if (project == null)
                return null;

            var screen = project.FocusedScreen;
            if (screen == null)
                return null;

            // Only sprites whose value differs are kept, so undo can restore each one by writing
            // !newValue. Returns null when all of them already have the requested value.
            var sprites = screen.SelectedOrFocusedSprites
                .Where(x => x != null && newValue != x.TransparentBackground)
                .Distinct().ToArray();
            if (sprites.Length == 0)
                return null;

            return new UndoableOperation
            {
                Time = now,
                ExecuteMethod = () => { foreach (var sprite in sprites) sprite.TransparentBackground = newValue; },
                UndoMethod = () => { foreach (var sprite in sprites) sprite.TransparentBackground = !newValue; },
            };
        }

        #endregion

        #region Z-Order

        /// <summary>
        /// Shifts the given sprites by delta positions in the focused screen's sprite list through
        /// SwapItems, and updates the screen's modification time. Returns null when SwapItems has
        /// nothing to do.
        /// </summary>
        public static UndoableOperation SwapZOrder(this Project project, DateTime now, IEnumerable<Sprite> sprites, int delta)
        {
            if (project == null)
                return null;

            if (sprites == null)
                return null;

            var screen = project.FocusedScreen;
            if (screen == null)
                return null;

            var operation = SwapItems(screen.Sprites, sprites, delta);
            if (operation == null)
                return null;

            var result = new MacroOperation();
            result.Time = now;
            result.Append(operation);
            result.Append(MetadataOperations.SetModificationTime(screen.Info, now));

            return result;
        }

        /// <summary>
        /// Moves the given sprites as a block to position index in the focused screen's sprite list
        /// through MoveItems. Returns null when the order would not change.
        /// </summary>
        public static UndoableOperation SetZOrder(this Project project, DateTime now, IEnumerable<Sprite> sprites, int index)
        {
            if (project == null)
                return null;

            if (sprites == null)
                return null;

            var screen = project.FocusedScreen;
            if (screen == null)
                return null;

            var operation = MoveItems(screen.Sprites, sprites, index);
            if (operation == null)
                return null;

            var result = new MacroOperation();
            result.Time = now;
            result.Append(operation);
            result.Append(MetadataOperations.SetModificationTime(screen.Info, now));

            return result;
        }

        #endregion

        #region Project explorer -> Animation

        /// <summary>
        /// Adds a clip to the focused screen. The clip must already name that screen as its owner.
        /// </summary>
        public static UndoableOperation InsertClip(this Project project, DateTime now, AnimationClip clip)
        {
            if (project == null)
                return null;

            if (clip == null)
                return null;

            var screen = project.FocusedScreen;
            if (screen == null)
                return null;

            if (clip.Owner != screen)
                return null;

            // The Uuid and creation time are set immediately, when the operation is built.
            clip.Info.Uuid = Guid.NewGuid();
            clip.Info.CreationTime = now;

            var result = new MacroOperation();
            result.Time = now;

            result.Append(InsertItem(screen.Clips, screen.Clips.Count, clip));
            result.Append(MetadataOperations.SetModificationTime(screen.Info, now));

            return result;
        }

        /// <summary>
        /// Removes each clip from its own owner's clip list, so clips from several screens can be
        /// deleted in one step.
        /// </summary>
        public static UndoableOperation DeleteClips(this Project project, DateTime now, IEnumerable<AnimationClip> clips)
        {
            if (project == null)
                return null;

            if (clips == null)
                return null;

            var targetClips = clips.Where(x => x != null).Distinct().ToArray();
            if (targetClips.Length == 0)
                return null;

            // Each owning screen appears once, so every affected screen gets exactly one
            // modification-time update.
            var screens = targetClips.Select(x => x.Owner).Distinct().ToArray();

            var result = new MacroOperation();
            result.Time = now;

            result.Append(targetClips.Select(x => RemoveItem(x.Owner.Clips, x)));
            result.Append(screens.Select(x => MetadataOperations.SetModificationTime(x.Info, now)));

            return result;
        }

        #endregion

        #region Animation -> Screen

        /// <summary>
        /// Copies the sprites of the given frames onto the focused screen, one frame's worth per
        /// slot in a row starting at NewSpriteLocation. With move set, the frames are also removed
        /// from their clip. Returns null when the frames cannot be sorted, no clip is found or no
        /// screen is focused.
        /// </summary>
        public static UndoableOperation CopyAnimationClipFramesToScreen(this Project project, DateTime now, IEnumerable<AnimationClipFrame> frames, bool move)
        {
            if (project == null)
                return null;

            var sortedFrames = AnimationClipFrameOperations.SortByIndex(frames);
            if (sortedFrames == null)
                return null;

            var clip = AnimationClipFrameOperations.GetClip(frames);
            if (clip == null)
                return null;

            var screen = project.FocusedScreen;
            if (screen == null)
                return null;

            var result = new MacroOperation();
            result.Time = now;

            // Frames are removed from the clip before the sprites are inserted. Each removal finds
            // its index when it runs.
            if (move)
            {
                result.Append(sortedFrames.Select(x => RemoveItem(clip.Frames, x)));
                result.Append(MetadataOperations.SetModificationTime(clip.Info, now));
            }

            var newSprites = new List<Sprite>();
            var spriteLocation = project.NewSpriteLocation;
            // Each frame's slot is one clip width further right than the previous slot.
            var spriteLocationDelta = new Vector2I(clip.Size.X, 0);

            foreach (var frame in sortedFrames)
            {
                var frameLocation = frame.Location;
                foreach (var sprite in CloneableEntityHelper.CreateCopies(frame.Sprites))
                {
                    // Sprites keep their offset within their frame. Example: with clip width 64
                    // and NewSpriteLocation (0,0), a sprite at (130,5) in a first frame at (128,0)
                    // lands at (2,5). The same sprite position in the second frame would land at
                    // (66,5).
                    sprite.Location += spriteLocation - frameLocation;
                    newSprites.Add(sprite);
                }
                spriteLocation += spriteLocationDelta;
            }

            // When the frames hold no sprites, the screen is left untouched, and only the frame
            // removals, if any, are returned.
            if (newSprites.Count > 0)
            {
                var index = screen.Sprites.Count;
                foreach (var item in newSprites)
                {
                    result.Append(InsertItem(screen.Sprites, index, item));
                    index++;
                }
                result.Append(MetadataOperations.SetModificationTime(screen.Info, now));
                result.Append(ScreenOperations.SetFocusedSprite(screen, newSprites.First()));
                result.Append(ScreenOperations.SelectNewSprites(screen, newSprites));
            }

            return result;
        }

        #endregion
    }
}
