/*
 * Rectangle selection on the focused sprite's image. DownImpl picks the sprite, or passes the
 * press to the sprite picker or pixel-move tool, then starts the drawing bounds at the pressed
 * point. MoveImpl rebuilds Toolbox.DrawingRegion on every move from the current bounds clipped to
 * the sprite. With Ctrl the rectangle is added to or removed from the committed image region;
 * without Ctrl it replaces the selection. UpImpl records the result as a MacroOperation for the
 * Toolbox to apply.
 */
using System;
using System.Collections.Generic;
using PelneVan.Collections;
using PelneVan.Core;
using PelneVan.Media;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.Model
{
    public class RegionRectangleTool : Tool
    {
        public RegionRectangleTool(Toolbox toolbox)
            : base(toolbox)
        { }

        public override ToolCode ToolCode { get { return ToolCode.RegionRectangle; } }

        public override ToolTargets ToolTargets { get { return ToolTargets.Region; } }

        private Rect2I lastBounds;

        protected override void DownImpl( Vector2I point )
        {
            Toolbox.ClearDrawingBounds();

            Toolbox.OperationCode = ToolOperationCode.None;
            Toolbox.Operation = null;

            var project = Toolbox.Project;

            if ( project == null )
                return;

            var screen = project.FocusedScreen;

            if ( screen == null )
                return;

            var sprite = screen.FocusedSprite = ScreenHelper.PickSprite( project, point );

            if ( sprite == null )
            {
                Toolbox.TemporarySelectedTool = Toolbox.Toolset.SpritePicker;
                Toolbox.TemporarySelectedTool.Down( point );
                return;
            }

            var spritePoint = point - sprite.Location;

            var bitmapRect = new Rect2I( sprite.Size );

            // Presses outside the sprite's own rectangle are ignored even though a sprite was
            // picked.
            if ( !bitmapRect.Contains( spritePoint ) )
                return;

            var existingRegion = sprite.Image.Region;

            // A plain click inside the committed selection moves its pixels instead; Ctrl keeps
            // editing the selection.
            if ( existingRegion != null && existingRegion.Contains( spritePoint ) && !Toolbox.IsCtrlDown )
            {
                Toolbox.TemporarySelectedTool = Toolbox.Toolset.PixelMove;
                Toolbox.TemporarySelectedTool.Down( point );
                return;
            }

            // Starts the drag rectangle in sprite-local coordinates; MoveImpl closes it with
            // CloseDrawingBounds.
            Toolbox.BeginDrawingBounds( spritePoint );

            Toolbox.InitializeDrawing( sprite.Image.Bitmap, sprite.Palette ?? sprite.Image.Palette );
            Toolbox.InitializeDrawingRegion( sprite.Image );

            // Ctrl toggles the single pressed pixel: a selected pixel is removed, an unselected
            // one added.
            if ( Toolbox.IsCtrlDown )
            {
                if ( Toolbox.DrawingRegion.Contains( spritePoint ) )
                    Toolbox.DrawingRegion.Remove( spritePoint );
                else
                    Toolbox.DrawingRegion.Add( spritePoint );
            }
            else
            {
                // Without Ctrl, a press on a sprite with a selection only clears it; with no
                // selection it selects the pressed pixel.
                var hasSelectionOld = Toolbox.DrawingRegion.HasSelection;

                Toolbox.DrawingRegion.Clear();

                if ( !hasSelectionOld )
                    Toolbox.DrawingRegion.Add( spritePoint );
            }

            // Unlike the fill tool, drawing starts whenever these checks pass, whether or not the
            // region changed.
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

            var sprite = screen.FocusedSprite;

            if ( sprite == null )
                return;

            var spritePoint = point - sprite.Location;

            // The moving corner is not range-checked; the resulting bounds are clipped to the
            // sprite size instead.
            Toolbox.CloseDrawingBounds( spritePoint );

            var bounds = Toolbox.DrawingBounds;

            bounds.Intersect( new Rect2I( sprite.Size ) );

            if( Toolbox.IsCtrlDown )
            {
                // Ctrl mode restarts from the committed image region on every move, so only the
                // latest rectangle is applied, e.g. dragging out and back shrinks the change
                // rather than leaving the larger one.
                if( sprite.Image.Region != null )
                    Toolbox.DrawingRegion.Draw( sprite.Image.Region );
                else
                    Toolbox.DrawingRegion.Clear();

                // Whether DrawingPoint1 lies in the rebuilt region decides subtracting or adding
                // the rectangle.
                if ( Toolbox.DrawingRegion.Contains( Toolbox.DrawingPoint1 ) )
                    Toolbox.DrawingRegion.Remove( bounds );
                else
                    Toolbox.DrawingRegion.Add( bounds );
            }
            else
            {
                // Without Ctrl the selection becomes exactly the clipped rectangle.
                Toolbox.DrawingRegion.Clear();
                Toolbox.DrawingRegion.Add( bounds );
            }

            lastBounds = bounds;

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

            // Nothing is committed when neither the sprite nor its image has a palette.
            var palette = sprite.Palette ?? sprite.Image.Palette;

            if ( palette == null )
                return;

            bool hasSelection = Toolbox.DrawingRegion.HasSelection;

            var oldRegion = sprite.Image.Region;
            // With a selection, the existing image region or a fresh image-sized one is passed to
            // UpdateRegion together with DrawingRegion; otherwise null removes the region.
            var newRegion = hasSelection ? ( sprite.Image.Region ?? new Region( sprite.Image.Size ) ) : null;

            var time = DateTime.Now;

            var operation = new MacroOperation() { Time = time };

            // Execute sets the image region; undo restores the previous reference.
            operation.Append( new UndoableOperation() { ExecuteMethod = () => sprite.Image.Region = newRegion, UndoMethod = () => sprite.Image.Region = oldRegion } );

            if( hasSelection )
                operation.Append( ProjectOperations.UpdateRegion( project, time, newRegion, Toolbox.DrawingRegion ) );

            // A non-empty result is reported as IntersectRegion, an empty one as RemoveRegion; the
            // Toolbox holds the operation.
            Toolbox.OperationCode = hasSelection ? ToolOperationCode.IntersectRegion : ToolOperationCode.RemoveRegion;
            Toolbox.Operation = operation;

            ResetDrawing();

            Done.Notify( this, NotifyArgs.Empty );
        }

        protected override void CancelImpl()
        {
            ResetDrawing();
        }

        /// <summary>
        /// Only IsDrawing needs resetting, since this tool keeps no per-gesture lists.
        /// </summary>
        private void ResetDrawing()
        {
            IsDrawing = false;
        }
    }
}
