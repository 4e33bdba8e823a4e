/*
 * Two adorners preview where a sprite-picker drag will land. SpriteGhostAdorner draws a
 * half-transparent copy of its sprite's texture at the picker's current delta. It does so only
 * while no clip frame is picked and the sprite is selected or focused. FrameGhostAdorner draws a
 * dashed outline the size of its frame, and only while that frame is the picked one. Each
 * subscribes to picker change events through an Observer and just invalidates itself, leaving
 * every check to OnRender.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using PelneVan.Core;
using PelneVan.Media;

namespace PelneVan.Applications.Pxrite
{
    /// <summary>
    /// スプライトピッカーでドラッグしている間、移動先のスプライトを半透明で表示します。
    /// </summary>
    public class SpriteGhostAdorner : Adorner
    {
        private readonly ViewModel.Screen screen;
        private readonly Model.Sprite sprite;
        private readonly Observer observer = new Observer();

        public SpriteGhostAdorner(UIElement adornedElement, ViewModel.Screen screen, Model.Sprite sprite)
            : base(adornedElement)
        {
            if (screen == null) throw new ArgumentNullException("screen");
            if (sprite == null) throw new ArgumentNullException("sprite");

            this.screen = screen;
            this.sprite = sprite;
            this.observer.Attach(Workspace.Instance.Toolbox.SpritePicker.DeltaChanged, (s, t) => InvalidateVisual());

            // Nearest-neighbor scaling keeps the zoomed ghost pixels sharp instead of smoothed.
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.NearestNeighbor);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var delta = Workspace.Instance.Toolbox.SpritePicker.Delta;
            // With a zero delta the ghost would sit exactly on the sprite, so nothing is drawn.
            if (delta == Vector2I.Zero || Workspace.Instance.Toolbox.SpritePicker.PickedFrame != null) return;
            if (!this.screen.Source.SelectedOrFocusedSprites.Contains(this.sprite)) return;

            // The layout transform removes the screen's scaling, and positions are multiplied by
            // Zoom by hand: a delta of (3, 2) at zoom 4 draws at (12, 8).
            LayoutTransform = this.screen.Unscaling;
            var zoom = this.screen.Zoom;

            drawingContext.PushOpacity(0.5);
            drawingContext.DrawImage(
                Workspace.Instance.TextureCache.GetTexture(this.sprite),
                new Rect(delta.X * zoom, delta.Y * zoom, this.sprite.Size.X * zoom, this.sprite.Size.Y * zoom));
            drawingContext.Pop();
        }
    }

    /// <summary>
    /// スプライトピッカーでドラッグしている間、移動先のクリップフレームの枠を表示します。
    /// </summary>
    public class FrameGhostAdorner : Adorner
    {
        private readonly ViewModel.Screen screen;
        private readonly Model.AnimationClipFrame frame;
        private readonly Observer observer = new Observer();

        public FrameGhostAdorner(UIElement adornedElement, ViewModel.Screen screen, Model.AnimationClipFrame frame)
            : base(adornedElement)
        {
            if (screen == null) throw new ArgumentNullException("screen");
            if (frame == null) throw new ArgumentNullException("frame");

            this.screen = screen;
            this.frame = frame;
            this.observer.Attach(Workspace.Instance.Toolbox.SpritePicker.DeltaChanged, (s, t) => InvalidateVisual());
            this.observer.Attach(Workspace.Instance.Toolbox.SpritePicker.PickedFrameChanged, (s, t) => InvalidateVisual());
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var delta = Workspace.Instance.Toolbox.SpritePicker.Delta;
            if (delta == Vector2I.Zero || Workspace.Instance.Toolbox.SpritePicker.PickedFrame != this.frame) return;

            LayoutTransform = this.screen.Unscaling;
            var zoom = this.screen.Zoom;

            DrawingHelper.DrawRectangleWithGuideline(
                drawingContext,
                null,
                new Pen(Brushes.Black, 1) { DashStyle = DashStyles.Dash },
                new Rect(delta.X * zoom, delta.Y * zoom, this.frame.Size.X * zoom - 1, this.frame.Size.Y * zoom - 1));
        }
    }
}
