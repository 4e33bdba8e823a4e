/*
 * Builds undoable operations that change a screen's sprites: focus, selection, Z order, and
 * flipping, rotating or merging sprite images. Every public method checks its arguments, returns
 * null when nothing would change, and otherwise only records the old and new state; nothing
 * changes until the returned operation is executed. The larger operations are MacroOperations
 * assembled from the private helpers, usually ending with a modification-time update.
 * CombineImages is the longest path: it merges palettes, redraws the target bitmap, removes the
 * merged images, their sprites and palettes, and then shifts the target image's sprites.
 */
namespace PelneVan.Applications.Pxrite.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PelneVan.Collections;
    using PelneVan.Core;
    using PelneVan.Media;
    using PelneVan.Operations;

    /// <summary>
    /// スクリーンに対する操作を表します。
    /// </summary>
    public static class ScreenOperations
    {
        /// <summary>
        /// スクリーンのフォーカスされているスプライトを、新しい値に変更する操作を返します。
        /// </summary>
        /// <param name="screen">動作の対象として使用する <see cref="Screen"/>。</param>
        /// <param name="newValue">新しい値。</param>
        /// <returns>操作。変更が生じない場合は null。</returns>
        public static UndoableOperation SetFocusedSprite(Screen screen, Sprite newValue)
        {
            if (screen == null)
                return null;

            // The old focus is captured when the operation is built, so undo restores the focus as
            // it was at that moment, not when the operation is executed.
            var oldValue = screen.FocusedSprite;
            if (oldValue == newValue)
                return null;

            return new UndoableOperation
            {
                ExecuteMethod = () => screen.FocusedSprite = newValue,
                UndoMethod = () => screen.FocusedSprite = oldValue,
            };
        }

        /// <summary>
        /// Only a sequence of two or more sprites replaces the selection, in the order given. With
        /// zero or one sprite, the current selection is passed back in, so the operation re-applies
        /// what is already selected.
        /// </summary>
        public static UndoableOperation SelectNewSprites(Screen screen, IEnumerable<Sprite> value)
        {
            if (screen == null)
                return null;
            if (value == null)
                return null;

            // 1 コマ目に入っていた Sprite を最終的なフォーカスとしたいので逆順には並び変えない。

            return SetSelectedSprites(
                screen,
                value.Count() > 1 ? value.ToArray() : screen.SelectedSprites.ToArray());
        }

        /// <summary>
        /// スクリーンの選択されているスプライトを、新しい値に変更する操作を返します。
        /// </summary>
        /// <param name="screen">動作の対象として使用する <see cref="Screen"/>。</param>
        /// <param name="newValue">新しい値。</param>
        /// <returns>操作。変更が生じない場合は null。</returns>
        public static UndoableOperation SetSelectedSprites(Screen screen, Sprite[] newValue)
        {
            if (screen == null)
                return null;
            if (newValue == null)
                return null;

            // This snapshot is taken at build time and is what undo restores.
            var oldValue = screen.SelectedSprites.ToArray();

            // Execute and undo share this delegate. It empties the live collection and refills it
            // in list order, so the order of newValue is kept.
            Action<IEnumerable<Sprite>> update = list =>
            {
                screen.SelectedSprites.Clear();
                foreach (var sprite in list)
                    screen.SelectedSprites.Add(sprite);
            };

            // The new value is not compared with the current selection, so an operation is
            // returned whenever both arguments are non-null.
            return new UndoableOperation
            {
                ExecuteMethod = () => update(newValue),
                UndoMethod = () => update(oldValue),
            };
        }

        /// <summary>
        /// スプライトをレイヤの上下に移動する操作を返します。
        /// </summary>
        /// <param name="screen">動作の対象として使用する <see cref="Screen"/>。</param>
        /// <returns>操作。変更が生じない場合は null。</returns>
        public static UndoableOperation MoveZOrder(Screen screen, IEnumerable<Sprite> sprites, int delta, DateTime now)
        {
            if (screen == null)
                return null;
            if (sprites == null)
                return null;
            if (delta == 0)
                return null;

            var indices = new Dictionary<Sprite, int>();
            // SortByZ fills indices as a side effect and drops nulls, duplicates and sprites that
            // are not on this screen.
            var list = SortByZ(sprites, screen, indices);

            if (list.Length == 0)
                return null;

            // The list is sorted by ascending screen index, so its first and last entries hold the
            // lowest and highest selected Z positions.
            var minIndex = indices[list.First()];
            var maxIndex = indices[list.Last()];

            var macro = new MacroOperation { Time = now };

            // Overlap is tested on the rectangles built from each sprite's Location and Size.
            Func<Sprite, Sprite, bool> isIntersects = (x, y) =>
            {
                var xBounds = new Rect2I(x.Location, x.Size);
                var yBounds = new Rect2I(y.Location, y.Size);

                return xBounds.Intersects(yBounds);
            };

            // 選択されているスプライトと交差しているスプライトを位置の上げ下げの対象にする。

            var stickings = list
                .SelectMany(x => screen.Sprites
                    .Except(list)
                    .Where(y => isIntersects(x, y)))
                .Distinct()
                .ToArray();

            // 選択されている最小/最大の Z オーダに対し 1 つ外側（上と下）の Z オーダを移動量によって上げ下げする。

            if (stickings.Length > 0)
            {
                // indexList follows the order of stickings, not Z order, so FindLastIndex and
                // FindIndex pick entries by their position in that array.
                var indexList = stickings
                    .Select(x => screen.Sprites.IndexOf(x))
                    .ToArray();

                // 見つかればそのインデックス、見つからなければ -1。

                var min = Array.FindLastIndex(indexList, x => x < minIndex);
                var max = Array.FindIndex(indexList, x => x > maxIndex);

                minIndex = min < 0 ? minIndex : indexList[min];
                maxIndex = max < 0 ? maxIndex : indexList[max];
            }

            // Only the sign of delta is used. For example, with selected indices 3 and 5 and
            // unselected overlapping sprites at 1 and 7, a delta of -2 gives 1 and a delta of +1
            // gives 7. With no overlaps, the target is 3 or 5.
            var newIndex = delta < 0 ? minIndex : maxIndex;
            var moveOperation = ProjectOperations.MoveItems(screen.Sprites, list, newIndex);

            // When the move yields no operation, no modification time is recorded either.
            if (moveOperation == null)
                return null;

            macro.Append(moveOperation);
            macro.Append(MetadataOperations.SetModificationTime(screen.Info, now));

            return macro;
        }

        /// <summary>
        /// スプライトの <see cref="Sprite.Image"/> を結合する操作を返します。
        /// </summary>
        /// <param name="sprites">結合するスプライト（複数可）。それらの Z 軸の順序で結合されます。</param>
        /// <returns>操作。変更が生じない場合は null。</returns>
        public static UndoableOperation CombineImages(
            Project project,
            Screen screen,
            IEnumerable<Sprite> sprites,
            DateTime now)
        {
            if (project == null)
                return null;
            if (screen == null)
                return null;
            if (sprites == null)
                return null;

            var indices = new Dictionary<Sprite, int>();
            var list = SortByZ(sprites, screen, indices);

            // A merge needs at least two sprites that are actually on this screen.
            if (list.Length <= 1)
                return null;

            // The lowest-Z sprite is the target. Its image receives every other image, and sprites
            // that already show that same image are ignored as sources.
            var targetSprite = list[0];
            var targetImage = targetSprite.Image;

            // 1 枚の画像のみを含むときは不要な操作とみなします。

            var sourceSprites = list.Skip(1).Where(x => x.Image != targetImage).ToArray();

            if (sourceSprites.Length == 0)
                return null;

            var combinedBounds = ScreenObjectHelper.GetBounds(list);

            if (combinedBounds.IsEmpty)
                return null;

            // The sprite's own palette takes precedence over its image's palette.
            var targetPalette = targetSprite.Palette ?? targetImage.Palette;

            // 両方がパレットを持たない奇妙な状況では何もしない。

            if (targetPalette == null)
            {
                return null;
            }

            var macro = new MacroOperation { Time = now };

            // 必要であればパレットを結合する。

            UndoableOperation paletteOperation = null;

            try
            {
                // CombinePalettes throws while building its index maps, before anything is
                // changed, so returning null here leaves the project untouched.
                paletteOperation = CombinePalettes(project, targetPalette, sourceSprites, now);
            }
            catch (InvalidOperationException)
            {
                // 結合後のパレットが 256 色を越えるのでインデックスのマッピングに失敗した
                return null;
            }

            // This is null when no source sprite or image has a palette other than the target's.
            macro.Append(paletteOperation);

            // ターゲット画像を結合した結果のサイズに変更してスプライトを描画する。

            {
                // The copy of the old pixels serves both as the restore data for undo and as the
                // first layer drawn by Draw.
                var oldBitmap = targetImage.Bitmap.Copy(new Rect2I(targetImage.Size));
                var oldRegion = targetImage.Region;

                macro.Append(new UndoableOperation
                {
                    ExecuteMethod = () =>
                    {
                        targetImage.Bitmap.Clear(targetPalette.BackgroundColorIndex);
                        targetImage.Region = null;
                    },
                    UndoMethod = () =>
                    {
                        targetImage.Bitmap.Fill(oldBitmap);
                        targetImage.Region = oldRegion;
                    },
                });

                macro.Append(Resize(targetImage, targetPalette.BackgroundColorIndex, combinedBounds.Size));
                // Example: if the target sprite is at (10,10) and the merged bounds start at
                // (4,10), the old bitmap is pasted at (6,0) inside the enlarged image.
                macro.Append(Draw(targetImage, targetPalette, combinedBounds.Location, targetSprite.Location, oldBitmap, sourceSprites));

                macro.Append(MetadataOperations.SetModificationTime(targetImage.Info, now));
            }

            // プロジェクトを更新する。
            // 統合する元画像に結び付くスプライトやリソースを削除して、
            // ターゲット以外の統合された画像に結び付いていたスプライトをターゲット画像に変更。

            {
                // This is a deferred Distinct query, evaluated again by each call that consumes
                // it. The target image is never included, so the target sprite survives
                // RemoveSprites.
                var removingImages = sourceSprites.Select(x => x.Image).Distinct();
                // Every sprite on every screen that shows a merged source image is removed, not
                // only those on this screen.
                macro.Append(RemoveSprites(project.Screens, removingImages, now));
                macro.Append(RemoveImages(project, removingImages));
                macro.Append(RemoveUnusedPalettes(project, targetPalette, sourceSprites));
                macro.Append(SetFocusedSprite(screen, targetSprite));
                macro.Append(ProjectOperations.ClearList(screen.SelectedSprites));
                // Continuing the example, the shift is (4,10)-(10,10) = (-6,0). The sprite moves
                // to (4,10), and the old pixels at offset (6,0) stay at (10,10) on screen.
                macro.Append(MoveSprites(project, targetSprite.Image, combinedBounds.Location - targetSprite.Location, now));

                return macro;
            }
        }

        /// <summary>
        /// Image を反転する操作を返します。
        /// </summary>
        /// <param name="sprites">反転する Sprite。</param>
        /// <param name="mode">反転する方法。</param>
        /// <returns>操作。変更が生じない場合は null。</returns>
        public static UndoableOperation FlipImages(
            Screen screen,
            IEnumerable<Sprite> sprites,
            FlipMode mode,
            DateTime now)
        {
            if (screen == null)
                return null;
            if (sprites == null)
                return null;

            var indices = new Dictionary<Sprite, int>();
            var list = SortByZ(sprites, screen, indices);

            if (list.Length == 0)
                return null;

            var macro = new MacroOperation { Time = now };

            // Each image is flipped once, even when several selected sprites share it.
            foreach (var image in list.Select(x => x.Image).Distinct())
            {
                macro.Append(ImageOperations.Flip(image, mode, now));
            }

            return macro;
        }

        /// <summary>
        /// Image を回転する操作を返します。
        /// </summary>
        /// <param name="sprites">回転する Sprite。</param>
        /// <param name="mode">回転する方法。</param>
        /// <returns>操作。変更が生じない場合は null。</returns>
        public static UndoableOperation RotateImages(
            Project project,
            Screen screen,
            IEnumerable<Sprite> sprites,
            ImageRotateMode mode,
            DateTime now)
        {
            if (project == null)
                return null;
            if (screen == null)
                return null;
            if (sprites == null)
                return null;

            var indices = new Dictionary<Sprite, int>();
            var list = SortByZ(sprites, screen, indices);

            if (list.Length == 0)
                return null;

            // 回転先に元の位置が重なるように Sprite の位置を補正。

            var counterclockwise = mode == ImageRotateMode.Counterclockwise;
            var halfPi = Math.PI / 2.0;
            // A positive angle is a counterclockwise quarter turn.
            var angle = counterclockwise ? halfPi : -halfPi;

            var macro = new MacroOperation { Time = now };

            foreach (var image in list.Select(x => x.Image).Distinct())
            {
                macro.Append(ImageOperations.Rotate(image, mode, now));

                var size = image.Size;
                // Example: for size (8,4), taking size / 2 as (4,2), counterclockwise gives (2,6),
                // and subtracting size.X gives (2,-2). Clockwise gives (6,-2), and subtracting
                // size.Y gives (2,-2). In both cases the rotated 4x8 image keeps its old center.
                var delta = Rotate(size / 2, angle);

                // 画面座標は左上を原点としていますが、回転座標系は左下を原点として考えないと回転しないので Y 軸の符号を反転しています。

                if (counterclockwise)
                    delta.Y -= size.X;
                else
                    delta.X -= size.Y;

                // This shifts every sprite in the project that shows this image, on all screens.
                macro.Append(MoveSprites(project, image, delta, now));
            }

            return macro;
        }

        /// <summary>
        /// Rotates the origin (0,0) about p, in a frame whose Y axis is negated. Counterclockwise
        /// yields (p.X - p.Y, p.X + p.Y); clockwise yields (p.X + p.Y, p.Y - p.X). Rounding absorbs
        /// the tiny cosine error at a quarter turn.
        /// </summary>
        private static Vector2I Rotate(Vector2I p, double angle)
        {
            var x = 0;
            var y = 0;

            x -= p.X;
            y -= p.Y;

            var x2 =  (int)Math.Round(x * Math.Cos(angle) - -y * Math.Sin(angle));
            var y2 = -(int)Math.Round(x * Math.Sin(angle) + -y * Math.Cos(angle));

            x2 += p.X;
            y2 += p.Y;

            return new Vector2I(x2, y2);
        }

        /// <summary>
        /// Gathers the sprites' own palettes, then their images' palettes, without nulls, without
        /// the target palette and without duplicates.
        /// </summary>
        private static IEnumerable<ColorPalette> GetSourcePalettes(ColorPalette targetPalette, IEnumerable<Sprite> sourceSprites)
        {
            return sourceSprites
                .Select(x => x.Palette)
                .Concat(sourceSprites.Select(x => x.Image.Palette))
                .Where(x => x != null && x != targetPalette)
                .Distinct();
        }

        /// <summary>
        /// Keeps each non-null sprite that is on the screen, once, records its index in indices,
        /// and orders the result by that index from bottom to top.
        /// </summary>
        private static Sprite[] SortByZ(IEnumerable<Sprite> sprites, Screen screen, IDictionary<Sprite, int> indices)
        {
            return sprites
                .Where(x =>
                {
                    if (x != null)
                    {
                        if (!indices.ContainsKey(x))
                        {
                            var index = screen.Sprites.IndexOf(x);
                            if (index >= 0)
                            {
                                indices.Add(x, index);
                                return true;
                            }
                        }
                    }

                    return false;
                })
                .OrderBy(x => indices[x])
                .ToArray();
        }

        /// <summary>
        /// Computes every index remap eagerly and captures the results in operations. It throws
        /// InvalidOperationException when the target runs out of unused indices for new colors.
        /// </summary>
        private static UndoableOperation CombinePalettes(Project project, ColorPalette targetPalette, IEnumerable<Sprite> sourceSprites, DateTime now)
        {
            // 結合元のパレットが 0 個なら操作不要なので null。

            var sourcePalettes = GetSourcePalettes(targetPalette, sourceSprites).ToArray();
            if (sourcePalettes.Length == 0)
                return null;

            // 操作時に使うターゲットの状態を凍結。

            var targetOldColors = targetPalette.CopyColors();
            // This working copy grows as each source palette is processed, so a color added for
            // one source palette can be matched by later ones.
            var targetNewColors = targetPalette.CopyColors();
            var targetBackground = targetPalette.BackgroundColorIndex;
            // Free target slots are handed out in array order through one counter that is shared
            // by all source palettes.
            var unusedTargetIndices = project.FindUnusedColorIndices(targetPalette).ToArray();
            var unusedTargetNextIndex = 0;

            // 結合元スプライトのビットマップ一覧を取得。

            var sourceBitmaps = new HashSet<Bitmap>(sourceSprites.Select(x => x.Image.Bitmap));

            // 複製するスプライトが 0 個でもターゲットの状態は変更するためマクロは生成する。

            var macro = new MacroOperation();

            // ひとつひとつの結合元パレット単位で操作し、
            // ひとつパレットの処理が完了するごとにターゲットパレットの状態を更新。
            // 結合元とターゲットのビットマップの各色バイトに等しいインデックスが無い場合がありうるため、
            // パレットそのものを参照する ColorSelector に対する操作は行わない。

            // 結合元の各パレットについて：

            foreach (var sourcePalette in sourcePalettes)
            {
                // 1. 色インデックスマップを作る。

                var sourceIndexMap = new ColorIndexMap();

                // 2. 結合元色配列をコピーする。

                var sourceColors = sourcePalette.CopyColors();
                var sourceBackground = sourcePalette.BackgroundColorIndex;
                // Array.BinarySearch below requires these indices in ascending order. Unused
                // source indices are skipped and get no explicit mapping.
                var unusedSourceIndices = project.FindUnusedColorIndices(sourcePalette).ToArray();

                // 3. それぞれの色インデックスについて：

                foreach (var i in Indices.ByteIndices().Where(i => i == sourceBackground || Array.BinarySearch(unusedSourceIndices, i) < 0))
                {
                    // 3-1. 同じ色値に等しいインデックスがターゲットにある場合はそのインデックスにマップする。

                    int find;

                    // The source background always maps to the target background, whatever their
                    // colors are.
                    if (i == sourceBackground)
                        find = targetBackground;
                    else
                        find = Array.IndexOf(targetNewColors, sourceColors[i]);

                    // Example: if source index 5 holds a color that target index 12 also holds, 5
                    // maps to 12. If source index 6's color is missing, it takes the next unused
                    // target slot, for instance 200, and that slot receives the color.
                    if (find >= 0)
                    {
                        sourceIndexMap[i] = (byte)find;
                        continue;
                    }

                    // 3-2. 未参照の色インデックスから空いてるものを検索してそれにマップする。

                    if (unusedTargetNextIndex >= unusedTargetIndices.Length)
                        throw new InvalidOperationException();

                    find = unusedTargetIndices[unusedTargetNextIndex];
                    targetNewColors[find] = sourceColors[i];
                    sourceIndexMap[i] = (byte)find;

                    unusedTargetNextIndex++;
                }

                // 5. 結合元パレットを使う各ビットマップ（プロジェクト全体を巡回）について：

                foreach (var bitmap in project.FindBitmaps(sourcePalette).Where(x => sourceBitmaps.Contains(x)))
                {
                    // 5-1. 結合元インデックスマップを用いたビットマップ色インデックス変換操作を作る。

                    var oldPixels = bitmap.CopyPixels();
                    // Both pixel arrays are fixed at build time. Execute writes the remapped
                    // pixels and undo writes the originals, and only the bitmaps of the merged
                    // source images are touched.
                    var newPixels = bitmap.CopyPixels();

                    for (var i = 0; i < newPixels.Length; i++)
                        newPixels[i] = sourceIndexMap[oldPixels[i]];

                    macro.Append(new UndoableOperation
                    {
                        ExecuteMethod = () => bitmap.Fill(newPixels),
                        UndoMethod = () => bitmap.Fill(oldPixels),
                    });
                }
            }

            // 結合が済んだターゲットパレットの置きかえ操作。

            macro.Append(new UndoableOperation
            {
                ExecuteMethod = () => targetPalette.Fill(targetNewColors),
                UndoMethod = () => targetPalette.Fill(targetOldColors),
            });

            // This returns the macro even if no bitmap matched, because the target palette may
            // still have gained colors.
            macro.Append(MetadataOperations.SetModificationTime(targetPalette.Info, now));

            return macro;
        }

        /// <summary>
        /// Returns null when the size is unchanged.
        /// </summary>
        private static UndoableOperation Resize(Image image, byte backgroundColorIndex, Vector2I newSize)
        {
            var oldSize = image.Size;

            if (oldSize == newSize)
                return null;

            return new UndoableOperation
            {
                ExecuteMethod = () => image.Size = newSize,
                UndoMethod = () => image.Size = oldSize,
            };
        }

        /// <summary>
        /// Execute pastes the old target pixels at their offset first, then each source sprite in Z
        /// order, with the background index passed to each Paste. The pixels are read at execute
        /// time, after the palette remap has run.
        /// </summary>
        private static UndoableOperation Draw(Image targetImage, ColorPalette targetPalette, Vector2I location, Vector2I targetBitmapLocation, Bitmap targetBitmap, IEnumerable<Sprite> sprites)
        {
            var list = sprites.ToArray();

            // ターゲットの Sprite から順に背景色を透かしながらビットマップを描画する。

            return new UndoableOperation
            {
                ExecuteMethod = () =>
                {
                    targetImage.Bitmap.BeginPaint();
                    try
                    {
                        targetImage.Bitmap.Paste(targetBitmapLocation - location, targetBitmap, new Rect2I(targetBitmap.Size));

                        foreach (var sprite in list)
                            targetImage.Bitmap.Paste(sprite.Location - location, sprite.Image.Bitmap, new Rect2I(sprite.Size), targetPalette.BackgroundColorIndex);
                    }
                    finally
                    {
                        // This is in finally, so painting is closed even if a paste throws.
                        targetImage.Bitmap.ClosePaint();
                    }
                },
            };
        }

        /// <summary>
        /// A source palette is removed only when every object that references it is one of the
        /// merged sprites or their images. If the focused palette is removed, the focus is cleared.
        /// </summary>
        private static UndoableOperation RemoveUnusedPalettes(Project project, ColorPalette targetPalette, IEnumerable<Sprite> sourceSprites)
        {
            // すべての結合元パレットを削除対象の候補とする。

            var sourcePalettes = GetSourcePalettes(targetPalette, sourceSprites).ToArray();
            if (sourcePalettes.Length == 0)
                return null;

            // 結合元スプライトと結合元画像からパレットを介して参照するオブジェクトを検索して集める。

            var sources = sourceSprites.Concat<IHasPalette>(sourceSprites.Select(x => x.Image)).ToArray();

            // 結合元パレットを参照する画像等をすべて集めて、結合元以外からも参照されているパレットを削除候補からはずす。

            var removings = sourcePalettes
                .Where(x => !project.FindHasPalettes(x).Except(sources).Any())
                .ToArray();

            if (removings.Length == 0)
                return null;

            var macro = new MacroOperation();

            macro.Append(removings.Select(x => ProjectOperations.RemoveItem(project.Palettes, x)));

            if (removings.Contains(project.FocusedPalette))
                macro.Append(ProjectOperations.SetFocusedPalette(project, null));

            return macro;
        }

        /// <summary>
        /// Removes each given image from the project and clears the focused image if it is among
        /// them.
        /// </summary>
        private static UndoableOperation RemoveImages(Project project, IEnumerable<Image> images)
        {
            var imageArray = images.ToArray();
            var macro = new MacroOperation();

            macro.Append(imageArray.Select(x => ProjectOperations.RemoveItem(project.Images, x)));

            if (imageArray.Contains(project.FocusedImage))
                macro.Append(ProjectOperations.SetFocusedImage(project, null));

            return macro;
        }

        /// <summary>
        /// For each screen, it removes the sprites that show one of the images, clears their focus
        /// and drops them from a rebuilt selection.
        /// </summary>
        private static UndoableOperation RemoveSprites(
            IEnumerable<Screen> screens,
            IEnumerable<Image> images,
            DateTime now)
        {
            var imageSet = new HashSet<Image>(images);
            var master = new MacroOperation();

            foreach (var screen in screens)
            {
                // スクリーンの選択されているスプライトを新しいリスト用にコピー。

                var selections = screen.SelectedSprites.ToList();
                var selectionChanged = false;

                // 削除されるスプライトを集めて削除オペレーションを作る。

                foreach (var sprite in screen.Sprites
                    .Where(x => imageSet.Contains(x.Image))
                    .ToArray())
                {
                    master.Append(ProjectOperations.RemoveItem(screen.Sprites, sprite));

                    if (sprite == screen.FocusedSprite)
                        master.Append(SetFocusedSprite(screen, null));

                    selections.Remove(sprite);
                    // This is set whenever a sprite is removed, even an unselected one, so the
                    // selection and modification time are then rewritten for that screen.
                    selectionChanged = true;
                }

                if (selectionChanged)
                {
                    master.Append(SetSelectedSprites(screen, selections.ToArray()));
                    master.Append(MetadataOperations.SetModificationTime(screen.Info, now));
                }
            }

            return master;
        }

        /// <summary>
        /// Moves every sprite in the project that shows targetImage by delta. It returns null for a
        /// zero delta.
        /// </summary>
        private static UndoableOperation MoveSprites(Project project, Image targetImage, Vector2I delta, DateTime now)
        {
            if (delta.IsZero)
                return null;

            var targetSet = new HashSet<Sprite>(project.FindSprites(targetImage));
            var master = new MacroOperation();

            foreach (var screen in project.Screens)
            {
                var spriteArray = screen.Sprites.Where(x => targetSet.Contains(x)).ToArray();
                var operation = ScreenObjectOperations.MoveLocation(spriteArray, delta);

                // Screens where MoveLocation returns null get neither a move nor a modification
                // time.
                if (operation != null)
                {
                    master.Append(operation);
                    master.Append(MetadataOperations.SetModificationTime(screen.Info, now));
                }
            }

            return master;
        }
    }
}
