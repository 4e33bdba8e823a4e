/*
 * Fills a connected area of a sprite's indexed bitmap with the chosen palette index and records
 * the result as one undoable operation. A press picks the sprite under the pointer and flood-fills
 * from the pressed pixel into the toolbox's drawing bitmap. A drag adds more flood fills wherever
 * the pointer crosses pixels that have the same value as the first one. Release wraps an optional
 * palette color change and a draw of the filled area into a MacroOperation on the Toolbox. The
 * three fields hold per-stroke state that Down fills, Move and Up read, and ResetDrawing clears.
 */
namespace PelneVan.Applications.Pxrite.Model
{
    using System;
    using PelneVan.Media;
    using PelneVan.Operations;

    public class FillTool : Tool
    {
        /// <summary>
        /// Bitmap value under the first press; Move starts new fills only from pixels that still
        /// have this value.
        /// </summary>
        private int targetPixel;

        private ToolColorData colorData;

        private Region paintingRegion;

        public FillTool(Toolbox toolbox)
            : base(toolbox)
        {
        }

        public override ToolCode ToolCode
        {
            get { return ToolCode.Fill; }
        }

        public override ToolTargets ToolTargets
        {
            get { return ToolTargets.Palette | ToolTargets.Bitmap; }
        }

        protected override void DownImpl(Vector2I point)
        {
            // Reset first, so that every early return below leaves the toolbox with no operation
            // and OperationCode None.
            Toolbox.ClearDrawingBounds();
            Toolbox.OperationCode = ToolOperationCode.None;
            Toolbox.Operation = null;

            var project = Toolbox.Project;
            if (project == null)
                return;

            var screen = project.FocusedScreen;
            if (screen == null)
                return;

            // Picking also sets FocusedSprite, which Move and Up read back; with no sprite under
            // the pointer, the press goes to the sprite picker as a temporary tool.
            var sprite = screen.FocusedSprite = ScreenHelper.PickSprite(project, point);
            if (sprite == null)
            {
                Toolbox.TemporarySelectedTool = Toolbox.Toolset.SpritePicker;
                Toolbox.TemporarySelectedTool.Down(point);
                return;
            }

            var palette = sprite.Palette ?? sprite.Image.Palette;
            if (palette == null)
                return;

            colorData = Toolbox.MakeColorData(palette);
            if (colorData == null)
                return;

            // Converts the screen point to sprite-local coordinates. For example, point (10,7)
            // with the sprite at (8,4) gives (2,3), which must lie inside the sprite's size.
            var p = point - sprite.Location;
            var r = new Rect2I(sprite.Size);
            if (!r.Contains(p))
                return;

            targetPixel = sprite.Image.Bitmap.GetPixel(p);
            // Only the low byte is compared with the palette index, so a target value of 5 with
            // ColorIndex 5 returns, because the area already has that color.
            if (targetPixel < 0 || (byte)targetPixel == colorData.ColorIndex)
                return;

            var imageRegion = sprite.Image.Region;
            // With a selection present, the fill must start inside it; the selection is also
            // passed to FloodFill.
            if (imageRegion != null && !imageRegion.Contains(p))
                return;

            paintingRegion = FloodFill.Draw(sprite.Image.Bitmap, imageRegion, p);
            if (paintingRegion == null)
                return;

            // A new color goes only into the drawing palette here; the sprite's own palette change
            // is queued in Up as a SetColor operation.
            Toolbox.InitializeDrawing(sprite.Image.Bitmap, palette);
            if (colorData.IsNewColor)
            {
                Toolbox.ColorIndex = colorData.ColorIndex;
                Toolbox.DrawingPalette.SetColor(colorData.ColorIndex, colorData.Color);
            }

            Toolbox.DrawingBitmap.Draw(paintingRegion, colorData.ColorIndex);
            IsDrawing = true;
            OnOperationStarted(EventArgs.Empty);
        }

        protected override void MoveImpl(Vector2I point)
        {
            var project = Toolbox.Project;
            if (project == null)
                return;

            var screen = project.FocusedScreen;
            if (screen == null)
                return;

            var sprite = screen.FocusedSprite;
            if (sprite == null)
                return;

            var p = point - sprite.Location;
            var r = new Rect2I(sprite.Size);
            if (!r.Contains(p))
                return;

            // Reads the sprite's bitmap, which this tool does not draw into during the stroke, so
            // the comparison is against the original pixels.
            if (sprite.Image.Bitmap.GetPixel(p) != targetPixel)
                return;

            var imageRegion = sprite.Image.Region;
            if (imageRegion != null && !imageRegion.Contains(p))
                return;

            var region = FloodFill.Draw(sprite.Image.Bitmap, imageRegion, p);
            if (region == null)
                return;

            // New fills join the accumulated region, and the whole region is drawn again.
            paintingRegion.Add(region);
            Toolbox.DrawingBitmap.Draw(paintingRegion, colorData.ColorIndex);
            OnDrawing(EventArgs.Empty);
        }

        protected override void UpImpl()
        {
            // The finally block resets state and raises Done on every path, including each early
            // return.
            try
            {
                var project = Toolbox.Project;
                if (project == null)
                    return;

                var screen = project.FocusedScreen;
                if (screen == null)
                    return;

                var sprite = screen.FocusedSprite;
                if (sprite == null)
                    return;

                var palette = sprite.Palette ?? sprite.Image.Palette;
                if (palette == null)
                    return;

                if (!paintingRegion.HasSelection)
                    return;

                // A single timestamp is shared by the macro and every operation in it.
                var now = DateTime.Now;

                var op = new MacroOperation
                {
                    Time = now
                };

                // When the macro runs, its steps happen between BeginPaint and ClosePaint on the
                // sprite's bitmap.
                op.OperationStart += (sender, e) => sprite.Image.Bitmap.BeginPaint();
                op.OperationEnd += (sender, e) => sprite.Image.Bitmap.ClosePaint();

                // The current color is read before the change, so the operation holds both the old
                // and the new value.
                if (colorData.IsNewColor)
                    op.Append(ColorPaletteOperations.SetColor(
                                  palette,
                                  colorData.ColorIndex,
                                  palette.GetColor(colorData.ColorIndex),
                                  colorData.Color,
                                  now));

                // The draw is limited to the bounding box of the filled region.
                op.Append(ProjectOperations.Draw(
                              project,
                              now,
                              sprite.Image,
                              Toolbox.DrawingBitmap,
                              paintingRegion.SelectionBounds));

                // The operation is stored on the toolbox, not executed here.
                Toolbox.OperationCode = ToolOperationCode.Fill;
                Toolbox.Operation = op;
            }
            finally
            {
                ResetDrawing();
                Done.Notify(this, Core.NotifyArgs.Empty);
            }
        }

        protected override void CancelImpl()
        {
            ResetDrawing();
        }

        /// <summary>
        /// Clears per-stroke state; Up and Cancel both end here.
        /// </summary>
        private void ResetDrawing()
        {
            colorData = null;
            paintingRegion = null;
            IsDrawing = false;
        }
    }
}
