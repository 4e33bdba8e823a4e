/*
 * Handles sprite focus and selection on the focused screen, dragging of sprites or animation
 * frames, and rubber-band selection. DownImpl chooses the mode. A sprite under the point is
 * focused for dragging, or toggled in SelectedSprites with Ctrl; otherwise a frame under the point
 * is picked for dragging, or else a selection rectangle starts. MoveImpl updates either the drag
 * offset in Toolbox.SpritePicker.Delta or the selection rectangle. UpImpl turns a non-zero offset
 * into a MoveSprites or MoveFrames operation, or applies the rectangle to the selection. State
 * passes between these through pickedSprite, anchor and Toolbox.SpritePicker, which ResetDrawing
 * clears.
 */
using System;
using System.Linq;
using PelneVan.Collections;
using PelneVan.Core;
using PelneVan.Media;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.Model
{
    public class SpritePickerTool : Tool
    {
        public SpritePickerTool( Toolbox toolbox )
            : base( toolbox )
        { }

        public override ToolCode ToolCode { get { return ToolCode.SpritePicker; } }

        public override ToolTargets ToolTargets { get { return ToolTargets.Sprite; } }

        /// <summary>
        /// Sprite hit by the press; when set, MoveImpl and UpImpl treat the gesture as a sprite
        /// drag.
        /// </summary>
        private Sprite pickedSprite;

        /// <summary>
        /// Screen point of the press; the drag offset is measured from it, e.g. press (10,10) and
        /// move to (13,8) give (3,-2).
        /// </summary>
        private Vector2I anchor;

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

            anchor = point;

            if ( ( pickedSprite = ScreenHelper.PickSprite( project, point ) ) != null )
            {
                if ( Toolbox.IsCtrlDown )
                {
                    if ( screen.SelectedSprites.Contains( pickedSprite ) )
                    {
                        screen.SelectedSprites.Remove( pickedSprite );
                    }
                    else
                    {
                        // When Ctrl-adding to the selection, the focused sprite also joins it, so
                        // the sprite that had focus stays selected alongside the new one.
                        if ( screen.FocusedSprite != null && pickedSprite != screen.FocusedSprite && !screen.SelectedSprites.Contains( screen.FocusedSprite ) )
                            screen.SelectedSprites.Add( screen.FocusedSprite );

                        screen.SelectedSprites.Add( pickedSprite );
                    }

                    // A Ctrl-click returns without IsDrawing or OperationStarted, so it acts on
                    // the selection at once and starts no gesture.
                    IsCanceled = false;
                    return;
                }

                screen.FocusedSprite = pickedSprite;
            }
            else
            {
                // PickFrame's result is stored on SpritePicker; a hit clears the sprite selection,
                // and a miss starts a selection rectangle at the press point.
                if ( ( Toolbox.SpritePicker.PickedFrame = ScreenHelper.PickFrame( project, point ) ) != null )
                {
                    screen.SelectedSprites.Clear();
                }
                else
                {
                    Toolbox.SpritePicker.SelectionRect.StartSelection( point );
                }

                // Neither a frame hit nor empty space keeps a focused sprite.
                screen.FocusedSprite = null;
            }

            IsDrawing = true;
            OnOperationStarted( EventArgs.Empty );
        }

        protected override void MoveImpl( Vector2I point )
        {
            // Drag modes update only the offset from the anchor; rectangle mode extends the
            // selection rectangle.
            if ( pickedSprite != null || Toolbox.SpritePicker.PickedFrame != null )
            {
                Toolbox.SpritePicker.Delta = point - anchor;
            }
            else
            {
                Toolbox.SpritePicker.SelectionRect.UpdateSelection( point );
            }
        }

        protected override void UpImpl()
        {
            var project = Toolbox.Project;

            // Without a project the gesture is cancelled so its state is cleared.
            if ( project == null )
            {
                Cancel();
                return;
            }

            var screen = project.FocusedScreen;

            if ( screen == null )
                return;

            if ( pickedSprite != null )
            {
                // A click without movement produces no move operation; the focus set at the press
                // still stands.
                if ( Toolbox.SpritePicker.Delta == Vector2I.Zero )
                {
                    Cancel();
                    return;
                }

                Toolbox.OperationCode = ToolOperationCode.MoveSprites;
                // The operation is built with the total drag offset and stored for the Toolbox; it
                // is not executed here.
                Toolbox.Operation = ProjectOperations.MoveSprites( project, DateTime.Now, Toolbox.SpritePicker.Delta );

                ResetDrawing();

                Done.Notify( this, NotifyArgs.Empty );
                return;
            }

            if ( Toolbox.SpritePicker.PickedFrame != null )
            {
                if ( Toolbox.SpritePicker.Delta == Vector2I.Zero )
                {
                    Cancel();
                    return;
                }

                Toolbox.OperationCode = ToolOperationCode.MoveFrames;
                Toolbox.Operation = AnimationClipFrameOperations.MoveLocation( DateTime.Now, Toolbox.SpritePicker.PickedFrame, Toolbox.SpritePicker.Delta );

                ResetDrawing();

                Done.Notify( this, NotifyArgs.Empty );
                return;
            }

            // Rectangle mode: a sprite is hit when the rectangle intersects its Location and Size
            // bounds.
            var bounds = Toolbox.SpritePicker.SelectionRect.Bounds;

            // Ctrl toggles each hit sprite in the selection; without Ctrl the selection is
            // replaced by the hits.
            if ( Toolbox.IsCtrlDown )
            {
                foreach ( var sprite in screen.Sprites.Where( (sprite) => bounds.Intersects( new Rect2I( sprite.Location, sprite.Size ) ) ) )
                {
                    if ( screen.SelectedSprites.Contains( sprite ) )
                        screen.SelectedSprites.Remove( sprite );
                    else
                        screen.SelectedSprites.Add( sprite );
                }
            }
            else
            {
                screen.SelectedSprites.Clear();

                foreach ( var sprite in screen.Sprites.Where( (sprite) => bounds.Intersects( new Rect2I( sprite.Location, sprite.Size ) ) ) )
                    screen.SelectedSprites.Add( sprite );
            }

            // A selection of exactly one sprite is turned into focus, e.g. a rectangle touching
            // one sprite leaves it focused and SelectedSprites empty.
            if ( screen.SelectedSprites.Count == 1 )
            {
                screen.FocusedSprite = screen.SelectedSprites[ 0 ];
                screen.SelectedSprites.Clear();
            }

            // Rectangle selection changes the screen directly and records no undoable operation.
            Toolbox.OperationCode = ToolOperationCode.None;
            Toolbox.Operation = null;

            ResetDrawing();

            Done.Notify( this, NotifyArgs.Empty );
        }

        protected override void CancelImpl()
        {
            ResetDrawing();
        }

        protected override void SubDownImpl()
        {
            var project = Toolbox.Project;

            if ( project == null )
                return;

            var screen = project.FocusedScreen;

            if ( screen == null )
                return;

            // Sets focus to the sprite under the current cursor position, or null, without
            // starting a gesture.
            screen.FocusedSprite = ScreenHelper.PickSprite( project, Toolbox.CursorPosition );
        }

        /// <summary>
        /// Clears the picked sprite and SpritePicker state so the next press starts with no drag
        /// offset, frame or rectangle.
        /// </summary>
        private void ResetDrawing()
        {
            pickedSprite = null;

            Toolbox.SpritePicker.Clear();

            IsDrawing = false;
        }
    }
}
