/*
 * Selects contiguous same-valued pixels of the focused sprite's bitmap with FloodFill. A press,
 * drag and release build up the selection in Toolbox.DrawingRegion, and the release records the
 * change as a MacroOperation on the Toolbox. DownImpl picks the sprite, chooses add, subtract or
 * replace mode from Ctrl, and stores the pressed pixel value in targetPixel. MoveImpl reads
 * targetPixel, and reads addedRegions or removedRegions to know the mode. UpImpl and CancelImpl
 * clear that per-gesture state through ResetDrawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelneVan.Collections;
using PelneVan.Core;
using PelneVan.Media;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.Model
{
    public class RegionFillTool : Tool
    {
        public RegionFillTool(Toolbox toolbox)
            : base(toolbox)
        { }

        public override ToolCode ToolCode { get { return ToolCode.RegionFill; } }

        public override ToolTargets ToolTargets { get { return ToolTargets.Region; } }

        /// <summary>
        /// Pixel value under the press point; MoveImpl extends the selection only from pixels equal
        /// to it.
        /// </summary>
        private int targetPixel;

        /// <summary>
        /// Fills already applied in Ctrl-add mode during this gesture; being non-null also marks
        /// that mode for MoveImpl.
        /// </summary>
        private List<Region> addedRegions;
        /// <summary>
        /// Fills already removed in Ctrl-subtract mode during this gesture; being non-null marks
        /// that mode.
        /// </summary>
        private List<Region> removedRegions;

        protected override void DownImpl( Vector2I point )
        {
            // Clears the pending operation first, so a press that returns early leaves none from
            // an earlier gesture.
            Toolbox.ClearDrawingBounds();

            Toolbox.OperationCode = ToolOperationCode.None;
            Toolbox.Operation = null;

            var project = Toolbox.Project;

            if ( project == null )
                return;

            var screen = project.FocusedScreen;

            if ( screen == null )
                return;

            // Focus is reassigned even when nothing is hit, so clicking empty space also drops the
            // focus.
            var sprite = screen.FocusedSprite = ScreenHelper.PickSprite( project, point );

            if ( sprite == null )
            {
                // With no sprite under the point, the sprite picker takes over and receives this
                // same press.
                Toolbox.TemporarySelectedTool = Toolbox.Toolset.SpritePicker;
                Toolbox.TemporarySelectedTool.Down( point );
                return;
            }

            var palette = sprite.Palette ?? sprite.Image.Palette;

            if ( palette == null )
                return;

            // Converts to sprite-local coordinates, e.g. point (10,7) on a sprite at (4,3) gives
            // (6,4).
            var spritePoint = point - sprite.Location;

            var bitmapRect = new Rect2I( sprite.Size );

            if ( !bitmapRect.Contains( spritePoint ) )
                return;

            targetPixel = sprite.Image.Bitmap.GetPixel( spritePoint );

            var existingRegion = sprite.Image.Region;

            // A plain click inside the committed selection hands the gesture to the pixel-move
            // tool; Ctrl bypasses this to edit the selection.
            if ( existingRegion != null && existingRegion.Contains( spritePoint ) && !Toolbox.IsCtrlDown )
            {
                Toolbox.TemporarySelectedTool = Toolbox.Toolset.PixelMove;
                Toolbox.TemporarySelectedTool.Down( point );
                return;
            }

            Toolbox.InitializeDrawing( sprite.Image.Bitmap, sprite.Palette ?? sprite.Image.Palette );
            Toolbox.InitializeDrawingRegion( sprite.Image );

            // Ctrl-click on an already selected pixel means subtract mode; FloodFill then gets
            // DrawingRegion itself, in Ctrl-add mode an inverted copy, and without Ctrl null.
            var drawingPointOld = Toolbox.IsCtrlDown && Toolbox.DrawingRegion.Contains( spritePoint );

            var region = drawingPointOld ? Toolbox.DrawingRegion : null;

            if ( Toolbox.IsCtrlDown && !drawingPointOld )
            {
                region = Toolbox.DrawingRegion.Copy();
                region.Invert();
            }

            var newRegion = FloodFill.Draw( sprite.Image.Bitmap, region, spritePoint );

            // No fill result ends the press without setting IsDrawing.
            if ( newRegion == null )
                return;

            // Counts successful changes to DrawingRegion; with none the gesture is not started.
            var n = 0;

            if ( Toolbox.IsCtrlDown )
            {
                if ( drawingPointOld )
                {
                    if ( Toolbox.DrawingRegion.Remove( newRegion ) )
                    {
                        // Only the list for the chosen mode is created, which is how MoveImpl
                        // tells subtract from add.
                        removedRegions = new List<Region>();
                        removedRegions.Add( newRegion );
                        n++;
                    }
                }
                else
                {
                    if ( Toolbox.DrawingRegion.Add( newRegion ) )
                    {
                        addedRegions = new List<Region>();
                        addedRegions.Add( newRegion );
                        n++;
                    }
                }
            }
            else
            {
                // Without Ctrl the selection is cleared, and the fill is added only when the image
                // had no selection, so a plain click outside an existing selection simply
                // deselects.
                n += Toolbox.DrawingRegion.Clear() ? 1 : 0;

                if ( existingRegion == null || !existingRegion.HasSelection )
                    n += Toolbox.DrawingRegion.Add( newRegion ) ? 1 : 0;
            }

            if ( n == 0 )
                return;

            IsDrawing = true;
            OnOperationStarted( EventArgs.Empty );
        }

        protected override void MoveImpl( Vector2I point )
        {
            var project = Toolbox.Project;

            if ( project == null )
                return;

            var screen = project.FocusedScreen;

            if ( screen == null )
                return;

            // Uses the sprite focused by DownImpl rather than picking again.
            var sprite = screen.FocusedSprite;

            if ( sprite == null )
                return;

            var spritePoint = point - sprite.Location;

            var bitmapRect = new Rect2I( sprite.Size );

            if ( !bitmapRect.Contains( spritePoint ) )
                return;

            var originalPixel = sprite.Image.Bitmap.GetPixel( spritePoint );

            if ( originalPixel != targetPixel )
                return;

            // Points inside a fill already made in this gesture are skipped, avoiding a repeated
            // flood fill of the same area.
            if ( addedRegions != null && addedRegions.Any( x => x.Contains( spritePoint ) ) )
                return;

            if ( removedRegions != null && removedRegions.Any( x => x.Contains( spritePoint ) ) )
                return;

            var drawingPointOld = removedRegions != null;

            var region = drawingPointOld ? Toolbox.DrawingRegion : null;

            if ( Toolbox.IsCtrlDown && !drawingPointOld )
            {
                region = Toolbox.DrawingRegion.Copy();
                region.Invert();
            }

            var newRegion = FloodFill.Draw( sprite.Image.Bitmap, region, spritePoint );

            if ( newRegion == null )
                return;

            var n = 0;

            // At most one list is non-null; if Ctrl was not held at the press both are null, so
            // nothing changes here.
            if ( Toolbox.IsCtrlDown )
            {
                if ( addedRegions != null && Toolbox.DrawingRegion.Add( newRegion ) )
                {
                    addedRegions.Add( newRegion );
                    n++;
                }

                if ( removedRegions != null && Toolbox.DrawingRegion.Remove( newRegion ) )
                {
                    removedRegions.Add( newRegion );
                    n++;
                }
            }
            else
            {
                n += Toolbox.DrawingRegion.Add( newRegion ) ? 1 : 0;
            }

            if ( n == 0 )
                return;

            OnDrawing( EventArgs.Empty );
        }

        protected override void UpImpl()
        {
            var project = Toolbox.Project;

            if ( project == null )
                return;

            var screen = project.FocusedScreen;

            if ( screen == null )
                return;

            var sprite = screen.FocusedSprite;

            if ( sprite == null )
                return;

            // An empty drawing region at release means the image's region is removed.
            bool hasSelection = Toolbox.DrawingRegion.HasSelection;

            var oldRegion = sprite.Image.Region;
            // With a selection, the image's existing region object is reused, or a new one is made
            // at the image size, and UpdateRegion receives it with DrawingRegion.
            var newRegion = hasSelection ? ( sprite.Image.Region ?? new Region( sprite.Image.Size ) ) : null;

            var time = DateTime.Now;

            // Both steps share one timestamp.
            var operation = new MacroOperation() { Time = time };

            // The first step sets the image's region; its undo puts back the previous reference,
            // which is null when there was none.
            operation.Append( new UndoableOperation() { ExecuteMethod = () => sprite.Image.Region = newRegion, UndoMethod = () => sprite.Image.Region = oldRegion } );

            if( hasSelection )
                operation.Append( ProjectOperations.UpdateRegion( project, time, newRegion, Toolbox.DrawingRegion ) );

            // The operation is only stored on the Toolbox here, not executed.
            Toolbox.OperationCode = hasSelection ? ToolOperationCode.AddRegion : ToolOperationCode.RemoveRegion;
            Toolbox.Operation = operation;

            ResetDrawing();

            Done.Notify( this, NotifyArgs.Empty );
        }

        protected override void CancelImpl()
        {
            ResetDrawing();
        }

        private void ResetDrawing()
        {
            addedRegions = null;
            removedRegions = null;
            IsDrawing = false;
        }
    }
}
