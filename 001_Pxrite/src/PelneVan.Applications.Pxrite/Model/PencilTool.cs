/*
 * Freehand drawing on a sprite's indexed bitmap. A press paints the pressed pixel into the
 * toolbox's drawing bitmap. Each move adds the straight segment from the previous pointer position
 * to the current one, so quick drags leave no gaps. The painting region only grows during the
 * stroke, so the whole path stays drawn. Release commits the bounding box of the stroke, with any
 * new palette color, as one MacroOperation on the Toolbox.
 */
namespace PelneVan.Applications.Pxrite.Model
{
    using System;
    using System.Collections.Generic;
    using PelneVan.Media;
    using PelneVan.Operations;

    public class PencilTool : Tool
    {
        private ToolColorData colorData;

        private Region paintingRegion;

        /// <summary>
        /// Sprite-local position of the previous pointer event; each segment starts here.
        /// </summary>
        private Vector2I lastPoint;

        public PencilTool(Toolbox toolbox)
            : base(toolbox)
        {
        }

        public override ToolCode ToolCode
        {
            get { return ToolCode.Pencil; }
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

            // The region is sized to the sprite and starts as the pressed pixel; ANDing with the
            // selection removes it when it lies outside the selection.
            paintingRegion = new Region(sprite.Size);
            paintingRegion.Add(p);

            var imageRegion = sprite.Image.Region;
            if (imageRegion != null)
                paintingRegion.And(imageRegion);

            // The first draw happens between BeginPaint and ClosePaint, and the finally block
            // closes painting even if setup throws.
            Toolbox.DrawingBitmap.BeginPaint();
            try
            {
                Toolbox.InitializeDrawing(sprite.Image.Bitmap, palette);
                if (colorData.IsNewColor)
                {
                    Toolbox.ColorIndex = colorData.ColorIndex;
                    Toolbox.DrawingPalette.SetColor(colorData.ColorIndex, colorData.Color);
                }

                Toolbox.DrawingBitmap.Draw(paintingRegion, colorData.ColorIndex);
            }
            finally
            {
                Toolbox.DrawingBitmap.ClosePaint();
            }

            // Drawing bounds are not used by this tool; Up uses the region's SelectionBounds
            // instead.
            Toolbox.ClearDrawingBounds();
            lastPoint = p;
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
            var list = new List<Vector2I>();
            // Fills the gap between events. For example, a last point of (1,1) and a current point
            // of (4,1) add the pixels of the segment between them.
            LinePlotter.Draw(list, lastPoint, p);
            foreach (var v in list)
                paintingRegion.Add(v);

            var imageRegion = sprite.Image.Region;
            // The whole accumulated region is clipped to the selection again on each move.
            if (imageRegion != null)
                paintingRegion.And(imageRegion);

            // The region only grows, so no earlier pixels need restoring before the redraw.
            Toolbox.DrawingBitmap.Draw(paintingRegion, colorData.ColorIndex);
            lastPoint = p;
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

                // One timestamp is shared by the macro and its parts.
                var now = DateTime.Now;

                var op = new MacroOperation
                {
                    Time = now
                };

                // When the macro runs, its steps happen between BeginPaint and ClosePaint on the
                // sprite's bitmap.
                op.OperationStart += (sender, e) => sprite.Image.Bitmap.BeginPaint();
                op.OperationEnd += (sender, e) => sprite.Image.Bitmap.ClosePaint();

                if (colorData.IsNewColor)
                    op.Append(ColorPaletteOperations.SetColor(
                                  palette,
                                  colorData.ColorIndex,
                                  palette.GetColor(colorData.ColorIndex),
                                  colorData.Color,
                                  now));

                // The committed area is the bounding box of every pixel in the stroke.
                op.Append(ProjectOperations.Draw(
                              project,
                              now,
                              sprite.Image,
                              Toolbox.DrawingBitmap,
                              paintingRegion.SelectionBounds));

                // The operation is stored on the toolbox, not executed here.
                Toolbox.OperationCode = ToolOperationCode.Pencil;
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

        private void ResetDrawing()
        {
            colorData = null;
            paintingRegion = null;
            IsDrawing = false;
        }
    }
}
