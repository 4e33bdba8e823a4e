/*
 * Drags the selected pixels of a sprite, or the whole image when nothing is selected, to a new
 * offset. A press does nothing while Ctrl is held; otherwise it sets up the toolbox drawing bitmap
 * and region and starts floating. Without Shift it also clears the source area to the background
 * index, so the pixels move instead of being copied. Moves only update FloatingDelta. Release
 * pastes the floating pixels at the offset and builds one MacroOperation that swaps the selection,
 * updates it and redraws the whole sprite.
 */
namespace PelneVan.Applications.Pxrite.Model
{
    using System;
    using PelneVan.Media;
    using PelneVan.Operations;

    public class PixelMoveTool : Tool
    {
        /// <summary>
        /// Screen point of the press; the offset is the pointer minus this point. For example, an
        /// anchor of (5,5) with the pointer at (8,3) gives a delta of (3,-2).
        /// </summary>
        private Vector2I anchor;

        public PixelMoveTool(Toolbox toolbox)
            : base(toolbox)
        {
        }

        public override ToolCode ToolCode
        {
            get { return ToolCode.PixelMove; }
        }

        public override ToolTargets ToolTargets
        {
            get { return ToolTargets.Bitmap | ToolTargets.Region; }
        }

        protected override void DownImpl(Vector2I point)
        {
            // Reset first, so that early returns, including the Ctrl case, leave no operation on
            // the toolbox.
            Toolbox.ClearDrawingBounds();
            Toolbox.OperationCode = ToolOperationCode.None;
            Toolbox.Operation = null;

            if (Toolbox.IsCtrlDown)
                return;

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

            var p = point - sprite.Location;
            var r = new Rect2I(sprite.Size);
            if (!r.Contains(p))
                return;

            anchor = point;
            Toolbox.InitializeDrawing(sprite.Image.Bitmap, sprite.Palette ?? sprite.Image.Palette);
            Toolbox.InitializeDrawingRegion(sprite.Image);
            // With no selection, the whole drawing region is selected, so the entire image floats.
            if (sprite.Image.Region == null)
                Toolbox.DrawingRegion.SelectAll();

            // Floating starts after the drawing region is complete and before the source area is
            // cleared below.
            Toolbox.StartFloating();

            // With Shift held, the source pixels and the selection stay in place, so the original
            // remains where it was and a copy is pasted at the offset.
            if (!Toolbox.IsShiftDown)
            {
                Toolbox.DrawingBitmap.Draw(Toolbox.DrawingRegion, Toolbox.DrawingPalette.BackgroundColorIndex);
                Toolbox.DrawingRegion.Clear();
            }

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

            // Only the offset changes while dragging; pixels are written in Up.
            Toolbox.FloatingDelta = point - anchor;
            OnDrawing(EventArgs.Empty);
        }

        protected override void UpImpl()
        {
            var project = Toolbox.Project;
            if (project == null)
            {
                Toolbox.StopFloating();
                return;
            }

            var screen = project.FocusedScreen;
            if (screen == null)
                return;

            var sprite = screen.FocusedSprite;
            if (sprite == null)
            {
                Toolbox.StopFloating();
                return;
            }

            var palette = sprite.Palette ?? sprite.Image.Palette;
            if (palette == null)
            {
                Toolbox.StopFloating();
                return;
            }

            // A click without movement cancels, which stops floating and leaves no operation.
            if (Toolbox.FloatingDelta == Vector2I.Zero)
            {
                this.Cancel();
                return;
            }

            // Any existing selection is moved by the same delta into the drawing region.
            var oldRegion = sprite.Image.Region;
            if (oldRegion != null)
            {
                Toolbox.DrawingRegion.Clear();
                Toolbox.DrawingRegion.Draw(Toolbox.FloatingDelta, oldRegion);
            }

            // Pastes the floating pixels at the original bounds' corner plus the delta, masked by
            // the floating region. For example, a corner of (4,4) with a delta of (3,-2) pastes at
            // (7,2).
            Toolbox.DrawingBitmap.Paste(Toolbox.FloatingRegion.SelectionBounds.Location + Toolbox.FloatingDelta, Toolbox.FloatingBitmap, Toolbox.FloatingRegion);

            var hasSelection = Toolbox.DrawingRegion.HasSelection;
            // When a selection remains, the old region object is reused as the new one, and the
            // UpdateRegion step below applies the moved selection to it.
            var newRegion = hasSelection ? oldRegion : null;
            var now = DateTime.Now;

            var op = new MacroOperation
            {
                Time = now
            };

            op.OperationStart += (sender, e) => sprite.Image.Bitmap.BeginPaint();
            op.OperationEnd += (sender, e) => sprite.Image.Bitmap.ClosePaint();

            // Undo puts back the image's original region reference; execute sets it to newRegion.
            op.Append(new UndoableOperation
            {
                ExecuteMethod = () => sprite.Image.Region = newRegion,
                UndoMethod = () => sprite.Image.Region = oldRegion
            });

            if (hasSelection)
                op.Append(ProjectOperations.UpdateRegion(project, now, newRegion, Toolbox.DrawingRegion));

            // The whole sprite is drawn because both the source and the destination areas have
            // changed.
            op.Append(ProjectOperations.Draw(project, now, sprite.Image, Toolbox.DrawingBitmap, new Rect2I(sprite.Size)));

            // The operation is stored on the toolbox, not executed here.
            Toolbox.OperationCode = ToolOperationCode.MovePixels;
            Toolbox.Operation = op;
            Toolbox.StopFloating();
            ResetDrawing();
            Done.Notify(this, Core.NotifyArgs.Empty);
        }

        protected override void CancelImpl()
        {
            Toolbox.StopFloating();
            ResetDrawing();
        }

        private void ResetDrawing()
        {
            IsDrawing = false;
        }
    }
}
