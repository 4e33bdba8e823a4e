/*
 * Draws a filled axis-aligned rectangle on a sprite's indexed bitmap while the user drags. A press
 * picks the sprite, paints the pressed pixel and anchors the toolbox drawing bounds. Each move
 * closes the bounds at the pointer, clips them to the sprite, restores the previous rectangle's
 * area from the sprite's bitmap, and fills the new bounds ANDed with any selection. Release
 * commits the clipped bounds, with any new palette color, as one MacroOperation on the Toolbox.
 */
namespace PelneVan.Applications.Pxrite.Model
{
    using System;
    using PelneVan.Media;
    using PelneVan.Operations;

    public class RectangleTool : Tool
    {
        private ToolColorData colorData;

        private Region paintingRegion;

        /// <summary>
        /// Area filled by the previous move; the next move pastes the sprite's original pixels over
        /// it to erase the old rectangle.
        /// </summary>
        private Rect2I lastBounds;

        public RectangleTool(Toolbox toolbox)
            : base(toolbox)
        {
        }

        public override ToolCode ToolCode
        {
            get { return ToolCode.Rectangle; }
        }

        public override ToolTargets ToolTargets
        {
            get { return ToolTargets.Palette | ToolTargets.Bitmap; }
        }

        protected override void DownImpl(Vector2I point)
        {
            // Reset first, so that early returns leave no operation on the toolbox.
            Toolbox.ClearDrawingBounds();
            Toolbox.OperationCode = ToolOperationCode.None;
            Toolbox.Operation = null;

            var project = Toolbox.Project;
            if (project == null)
                return;

            var screen = project.FocusedScreen;
            if (screen == null)
                return;

            // Picking sets FocusedSprite for Move and Up; with no sprite under the pointer, the
            // press goes to the sprite picker.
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

            var p = point - sprite.Location;
            var r = new Rect2I(sprite.Size);
            if (!r.Contains(p))
                return;

            // Before any drag the rectangle is only the pressed pixel; ANDing with the selection
            // removes it when it lies outside the selection.
            paintingRegion = new Region(sprite.Size);
            paintingRegion.Add(p);

            var imageRegion = sprite.Image.Region;
            if (imageRegion != null)
                paintingRegion.And(imageRegion);

            Toolbox.InitializeDrawing(sprite.Image.Bitmap, palette);
            if (colorData.IsNewColor)
            {
                Toolbox.ColorIndex = colorData.ColorIndex;
                Toolbox.DrawingPalette.SetColor(colorData.ColorIndex, colorData.Color);
            }

            Toolbox.DrawingBitmap.Draw(paintingRegion, colorData.ColorIndex);
            // Anchors one corner at the press; CloseDrawingBounds in Move sets the opposite
            // corner.
            Toolbox.BeginDrawingBounds(p);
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
            // The pointer is not clipped; the resulting bounds are intersected with the sprite on
            // the next line.
            Toolbox.CloseDrawingBounds(p);

            var bounds = Toolbox.DrawingBounds;
            bounds.Intersect(new Rect2I(sprite.Size));
            // The region is rebuilt as the full bounds on each move, so the rectangle shrinks as
            // well as grows with the pointer.
            paintingRegion.Clear();
            paintingRegion.Add(bounds);

            var imageRegion = sprite.Image.Region;
            if (imageRegion != null)
                paintingRegion.And(imageRegion);

            // The old rectangle is erased before the new one is filled; with the order reversed,
            // the new fill would be overwritten where the two overlap.
            Toolbox.DrawingBitmap.Paste(lastBounds.Location, sprite.Image.Bitmap, lastBounds);
            Toolbox.DrawingBitmap.Draw(paintingRegion, colorData.ColorIndex);
            lastBounds = bounds;
            OnDrawing(EventArgs.Empty);
        }

        protected override void UpImpl()
        {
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

                // The committed area is the drawing bounds clipped to the sprite, matching what
                // Move filled.
                var bounds = Toolbox.DrawingBounds;
                bounds.Intersect(new Rect2I(sprite.Size));
                var now = DateTime.Now;

                var op = new MacroOperation
                {
                    Time = now
                };

                // When the macro runs, its steps happen between BeginPaint and ClosePaint on the
                // sprite's bitmap.
                op.OperationStart += (sender, e) => sprite.Image.Bitmap.BeginPaint();
                op.OperationEnd += (sender, e) => sprite.Image.Bitmap.ClosePaint();

                // The current palette color is read first, so the operation holds both the old and
                // the new value.
                if (colorData.IsNewColor)
                    op.Append(ColorPaletteOperations.SetColor(
                                  palette,
                                  colorData.ColorIndex,
                                  palette.GetColor(colorData.ColorIndex),
                                  colorData.Color,
                                  now));

                op.Append(ProjectOperations.Draw(
                              project,
                              now,
                              sprite.Image,
                              Toolbox.DrawingBitmap,
                              bounds));

                // The operation is stored on the toolbox, not executed here.
                Toolbox.OperationCode = ToolOperationCode.Rectangle;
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
        /// Clears per-stroke state after release or cancel.
        /// </summary>
        private void ResetDrawing()
        {
            colorData = null;
            paintingRegion = null;
            IsDrawing = false;
        }
    }
}
