/*
 * Draws the editing overlays on top of one sprite: its selection region, floating pixels being
 * moved, a pixel grid, a pencil cursor marker, a selection or focus frame, and tool labels beside
 * the cursor. The constructor subscribes to toolbox, image and screen events, and each handler
 * either repaints or first drops the cached region texture, geometry and brush. OnRender runs the
 * draw helpers in a fixed order, so later overlays paint over earlier ones. Costly drawing objects
 * are built lazily and cached. The ones sized per zoom step are cleared whenever the zoom changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using FillBehavior = System.Windows.Media.Animation.FillBehavior;
using Point = System.Windows.Point;
using Image = System.Windows.Controls.Image;
using Matrix = System.Windows.Media.Matrix;
using Panel = System.Windows.Controls.Panel;
using Pen = System.Windows.Media.Pen;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Applications.Pxrite.ViewModel;
using PelneVan.Core;
using PelneVan.Media;
using PelneVan.Media.Wpf;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using DrawingContext = System.Windows.Media.DrawingContext;
using LinearGradientBrush = System.Windows.Media.LinearGradientBrush;
using Mouse = System.Windows.Input.Mouse;
using Rect = System.Windows.Rect;
using Region = PelneVan.Applications.Pxrite.Model.Region;
using Size = System.Windows.Size;
using System.Windows.Media;
using System.Windows.Controls;
using PelneVan.Collections;

namespace PelneVan.Applications.Pxrite
{
    /// <summary>
    /// Overlay for a single sprite. Every sprite on the screen gets its own instance, and each
    /// instance works out for itself whether it is focused, selected or under the cursor.
    /// </summary>
    public class SpriteAdorner : Adorner
    {
        private readonly Model.Sprite sprite;
        private readonly ViewModel.Screen screen;

        /// <summary>
        /// Holds the subscriptions made in the constructor. The handlers stay attached for as long
        /// as this instance is alive.
        /// </summary>
        private readonly Observer observer;
        /// <summary>
        /// Measures the time budget for building the region geometry in MakeRegionGeometry.
        /// </summary>
        private readonly Stopwatch stopwatch;

        /// <summary>
        /// The region being shown, assigned only through the Region setter so that regionObserver
        /// always follows it.
        /// </summary>
        private Region region;
        private Observer regionObserver;

        /// <summary>
        /// Holds one texel per sprite pixel, so it does not depend on zoom and survives zoom
        /// changes. It is cleared only by InvalidateRegionTexture.
        /// </summary>
        private WriteableBitmap regionTexture;
        /// <summary>
        /// These three caches are built at zoom-pixel size. OnRender clears them when the zoom
        /// differs from lastZoom.
        /// </summary>
        private Geometry regionGeometry;
        private Brush regionGeometryBrush;
        private Brush gridBrush;
        private int lastZoom;

        public SpriteAdorner(
            UIElement adornedElement,
            Model.Sprite sprite,
            ViewModel.Screen screen)
            : base(adornedElement)
        {
            if (sprite == null) throw new ArgumentNullException("sprite");
            if (screen == null) throw new ArgumentNullException("screen");

            this.sprite = sprite;
            this.screen = screen;

            // Tool, region and selection changes can change which region is shown or how it is
            // patterned, so they drop the caches. Cursor, colour and state changes only need a
            // repaint.
            this.observer = new Observer();
            this.observer.Attach(
                Workspace.Instance.Toolbox.SelectedToolIndexChanged,
                (s, t) => InvalidateRegionTexture());
            this.observer.Attach(
                Workspace.Instance.Toolbox.CursorPositionChanged,
                (s, t) => InvalidateVisual());
            this.observer.Attach(
                Workspace.Instance.Toolbox.ColorChanged,
                (s, t) => InvalidateVisual());
            this.observer.Attach(
                Workspace.Instance.Toolbox.StateChanged,
                (s, t) => InvalidateVisual());
            this.observer.Attach(
                this.sprite.Image.RegionChanged,
                (s, t) => InvalidateRegionTexture());
            this.observer.Attach(
                this.screen.Source.FocusedSpriteChanged,
                (s, t) => InvalidateRegionTexture());
            this.observer.Attach(
                this.screen.Source.SelectedSprites.CollectionChanged,
                (s, t) => InvalidateRegionTexture());

            this.stopwatch = new Stopwatch();

            // Nearest-neighbour scaling keeps each sprite pixel a sharp square when the
            // one-texel-per-pixel region texture is stretched by the zoom factor.
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.NearestNeighbor);
        }

        /// <summary>
        /// Write-only property. Assigning the same region does nothing. Assigning a different one
        /// detaches the old region's handlers, attaches to the new one's size and selection
        /// changes, and invalidates the caches so the new selection is redrawn.
        /// </summary>
        private Region Region
        {
            set
            {
                if (value != this.region)
                {
                    if (this.regionObserver != null)
                    {
                        this.regionObserver.DetachAll();
                        this.regionObserver = null;
                    }

                    this.region = value;

                    if (this.region != null)
                    {
                        this.regionObserver = new Observer();
                        this.regionObserver.Attach(
                            this.region.SizeChanged,
                            (s, t) => InvalidateRegionTexture());
                        this.regionObserver.Attach(
                            this.region.SelectionChanged,
                            (s, t) => InvalidateRegionTexture());
                    }

                    InvalidateRegionTexture();
                }
            }
        }

        /// <summary>
        /// Only the focused sprite draws a region. The grid and labels appear only on the sprite
        /// that is "picked". While drawing, that is the focused sprite, so the overlay stays put
        /// even if the cursor leaves it. Otherwise it is whatever ScreenHelper.PickSprite finds
        /// under the cursor.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Workspace.Instance.CurrentProject == null) return;

            var focus = this.screen.Source.FocusedSprite;
            var selected = this.sprite == focus;

            // The layout transform is reapplied on each render from the screen's Unscaling. All
            // drawing below then multiplies sprite coordinates by zoom by hand.
            LayoutTransform = this.screen.Unscaling;
            var zoom = this.screen.Zoom;

            // The grid and region brushes are bitmaps one zoom step wide, so a zoom change makes
            // them stale. The region texture is left alone because it is rescaled when drawn.
            if (zoom != this.lastZoom)
            {
                this.regionGeometry = null;
                this.regionGeometryBrush = null;
                this.gridBrush = null;
                this.lastZoom = zoom;
            }

            var p = Workspace.Instance.Toolbox.CursorPosition;

            var spriteBounds = new Rect2I(this.sprite.Location, this.sprite.Size);
            var picked = Workspace.Instance.Toolbox.IsDrawing
                ? focus
                : ScreenHelper.PickSprite(Workspace.Instance.CurrentProject, p);

            var selectedPicked = this.sprite == picked;

            if (selected)
            {
                // While a region tool is mid-stroke, the in-progress DrawingRegion is shown
                // instead of the image's committed region. Switching between the two goes through
                // the Region setter and invalidates the caches.
                Region = (Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Region) > 0 && Workspace.Instance.Toolbox.IsDrawing
                    ? Workspace.Instance.Toolbox.DrawingRegion
                    : this.sprite.Image.Region;

                DrawRegionTexture(drawingContext);
                DrawRegion(drawingContext);
            }

            DrawFloating(drawingContext);

            if (selectedPicked)
            {
                DrawGrid(drawingContext, ref p, ref spriteBounds);
            }

            DrawPencil(drawingContext, ref p, ref spriteBounds);
            DrawFrame(drawingContext, ref p, ref spriteBounds);

            if (selectedPicked)
            {
                DrawLabels(drawingContext, ref p, ref spriteBounds);
            }
        }

        /// <summary>
        /// Any tool code not listed yields an empty string, which DrawLabels still draws as an
        /// empty label box.
        /// </summary>
        private static string ToLabel(ToolCode toolCode)
        {
            switch (toolCode)
            {
                case ToolCode.Pencil: return "pencil";
                case ToolCode.Line: return "line";
                case ToolCode.Rectangle: return "rect";
                case ToolCode.Fill: return "fill";
                case ToolCode.RegionRectangle: return "region rect";
                case ToolCode.RegionFill: return "region fill";
                case ToolCode.PixelMove: return "pixel move";
            }

            return string.Empty;
        }

        /// <summary>
        /// Clears every cached region visual and schedules a repaint. The caches are rebuilt lazily
        /// on the next OnRender.
        /// </summary>
        private void InvalidateRegionTexture()
        {
            this.regionTexture = null;
            this.regionGeometry = null;
            this.regionGeometryBrush = null;
            InvalidateVisual();
        }

        /// <summary>
        /// Used below zoom 8 only. At 8 and above, DrawRegion draws the patterned geometry instead,
        /// so exactly one of the two paths runs for a given zoom.
        /// </summary>
        private void DrawRegionTexture(
            DrawingContext drawingContext)
        {
            if (this.region == null) return;

            var zoom = this.screen.Zoom;

            if (zoom >= 8)
            {
                return;
            }

            var size = this.region.Size;
            var width = size.X;
            var height = size.Y;

            // The texture is built once per invalidation at the region's own size. If allocation
            // fails with OutOfMemoryException the field stays null, nothing is drawn, and the
            // build is retried on the next render.
            if (this.regionTexture == null)
            {
                var color = (Color) FindResource("RegionColor");

                try
                {
                    this.regionTexture = new WriteableBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null);
                }
                catch (OutOfMemoryException)
                {
                    return;
                }

                // WriteableBitmap's back buffer may only be written between Lock and Unlock. The
                // dirty rect covering the whole bitmap makes WPF pick up the new pixels. Unlock
                // sits in finally so the bitmap is never left locked.
                this.regionTexture.Lock();
                try
                {
                    ImagingHelper.Draw(
                        this.regionTexture.BackBuffer,
                        this.regionTexture.BackBufferStride,
                        this.region,
                        ColorHelper.ToRgba32(color));

                    this.regionTexture.AddDirtyRect(new System.Windows.Int32Rect(0, 0, width, height));
                }
                finally
                {
                    this.regionTexture.Unlock();
                }
            }

            // The texture is stretched by zoom. For example, a 32×16 region at zoom 4 covers a
            // 128×64 rectangle starting at the sprite's origin.
            drawingContext.DrawImage(
                this.regionTexture,
                new Rect(
                    0,
                    0,
                    width * zoom,
                    height * zoom));
        }

        /// <summary>
        /// At zoom 8 and above, cells are large enough for a per-pixel pattern. The geometry is
        /// built only if it is missing and the region has a selection. If MakeRegionGeometry bails
        /// out, geometry or brush stays null and nothing is drawn.
        /// </summary>
        private void DrawRegion(DrawingContext drawingContext)
        {
            if (this.region == null) return;

            var zoom = this.screen.Zoom;

            if (zoom < 8)
            {
                return;
            }

            if (this.regionGeometry == null && this.region.HasSelection)
            {
                MakeRegionGeometry();
            }

            if (this.regionGeometry != null && this.regionGeometryBrush != null)
            {
                drawingContext.DrawGeometry(this.regionGeometryBrush, null, this.regionGeometry);
            }
        }

        /// <summary>
        /// Skipped unless the tool edits the bitmap or the region. The cached brush is a zoom×zoom
        /// tile with dotted lines along its top and left edges. Tiled in absolute units, it gives
        /// every sprite pixel a dotted top-left border.
        /// </summary>
        private void DrawGrid(
            DrawingContext drawingContext,
            ref Vector2I p,
            ref Rect2I spriteBounds)
        {
            if ((Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Bitmap) <= 0 &&
                (Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Region) <= 0)
            {
                return;
            }

            var zoom = this.screen.Zoom;

            if (this.gridBrush == null)
            {
                var gridVisual = new DrawingVisual();
                using (var dc = gridVisual.RenderOpen())
                {
                    var pen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Gray, 1) { DashStyle = System.Windows.Media.DashStyles.Dot };

                    DrawingHelper.DrawLineWithGuideline(dc, pen, new Point(0, 0), new Point(zoom, 0));
                    DrawingHelper.DrawLineWithGuideline(dc, pen, new Point(0, 0), new Point(0, zoom));
                }

                var gridBitmap = new RenderTargetBitmap(zoom, zoom, 96, 96, System.Windows.Media.PixelFormats.Default);
                gridBitmap.Render(gridVisual);
                gridBitmap.Freeze();

                this.gridBrush = new ImageBrush(gridBitmap)
                {
                    Stretch = System.Windows.Media.Stretch.None,
                    TileMode = TileMode.Tile,
                    Viewport = new Rect(0, 0, zoom, zoom),
                    ViewportUnits = BrushMappingMode.Absolute,
                };

                this.gridBrush.Freeze();
            }

            // The dotted grid is drawn only at zoom 8 and above. The black outline below is drawn
            // at every zoom. It is one pixel short on each axis so that the 1-pixel pen stays
            // inside the sprite: at zoom 8, a 16×16 sprite gets a 128×128 grid fill and a 127×127
            // outline.
            if (zoom >= 8)
            {
                DrawingHelper.DrawRectangleWithGuideline(
                    drawingContext,
                    this.gridBrush,
                    null,
                    new Rect(
                        0,
                        0,
                        spriteBounds.SizeX * zoom,
                        spriteBounds.SizeY * zoom));
            }

            DrawingHelper.DrawRectangleWithGuideline(
                drawingContext,
                null,
                new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, 1),
                new Rect(
                    0,
                    0,
                    spriteBounds.SizeX * zoom - 1,
                    spriteBounds.SizeY * zoom - 1));
        }

        /// <summary>
        /// Floating pixels are shown on every sprite that shares the focused sprite's image, not
        /// only on the focused one. All four guards must pass before the cached texture is
        /// requested.
        /// </summary>
        private void DrawFloating(
            DrawingContext drawingContext)
        {
            if (!Workspace.Instance.Toolbox.HasFloating) return;

            if ((Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Bitmap) <= 0 &&
                (Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Region) <= 0)
            {
                return;
            }

            if (this.screen.Source.FocusedSprite == null)
            {
                return;
            }

            if (this.sprite.Image != this.screen.Source.FocusedSprite.Image)
            {
                return;
            }

            // The floating bitmap, palette and region come from the toolbox and are turned into a
            // texture by the shared cache. A null result simply skips the draw.
            var texture = Workspace.Instance.TextureCache.GetTexture(
                Workspace.Instance.Toolbox.FloatingBitmap,
                Workspace.Instance.Toolbox.DrawingPalette,
                Workspace.Instance.Toolbox.FloatingRegion);

            if (texture == null) return;

            var delta = Workspace.Instance.Toolbox.FloatingDelta;
            var zoom = this.screen.Zoom;

            // FloatingDelta is in sprite pixels, so both the offset and the size are scaled by
            // zoom to line up with the sprite's cells.
            drawingContext.DrawImage(
                texture,
                new Rect(
                    delta.X*zoom,
                    delta.Y*zoom,
                    texture.PixelWidth*zoom,
                    texture.PixelHeight*zoom));
        }

        /// <summary>
        /// Draws a square marker inside the cursor's pixel cell, only at zoom 8 and above and only
        /// while some sprite is under the cursor. Its position is measured from this sprite's
        /// top-left corner.
        /// </summary>
        private void DrawPencil(
            DrawingContext drawingContext,
            ref Vector2I p,
            ref Rect2I spriteBounds)
        {
            if ((Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Bitmap) <= 0 &&
                (Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Region) <= 0)
            {
                return;
            }

            var zoom = this.screen.Zoom;

            if (zoom < 8)
            {
                return;
            }

            var picked = ScreenHelper.PickSprite(Workspace.Instance.CurrentProject, p);
            if (picked == null) return;

            var x = (p.X - spriteBounds.X1)*zoom;
            var y = (p.Y - spriteBounds.Y1)*zoom;

            // For zoom 8: pencilSize = ceil(8/1.5) = 6 and the offset is ceil((8-6)/2) = 1, so the
            // marker spans cell pixels 1 to 6 and is roughly centred.
            var pencilSize = Math.Ceiling(zoom/1.5);
            var pencilX = x + Math.Ceiling((zoom - pencilSize)/2);
            var pencilY = y + Math.Ceiling((zoom - pencilSize)/2);

            var borderPen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.Black, 1);
            var innerPen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.White, 1);
            var pencilColor = ColorHelper.ToWpfColor(Workspace.Instance.Toolbox.Color);

            // Region tools paint selection rather than colour, so the marker takes the RegionColor
            // resource instead of the toolbox colour.
            if ((Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Region) > 0)
            {
                pencilColor = (Color)FindResource("RegionColor");
            }

            var pencilBrush = new SolidColorBrush(pencilColor);

            // The fill comes first, then a white inner outline inset by one pixel, then a black
            // outer outline. This order keeps the marker visible against both light and dark
            // pixels.
            DrawingHelper.DrawRectangleWithGuideline(
                drawingContext,
                pencilBrush,
                null,
                new Rect(
                    pencilX,
                    pencilY,
                   pencilSize - 1,
                   pencilSize - 1));

            DrawingHelper.DrawRectangleWithGuideline(
                drawingContext,
                null,
                innerPen,
                new Rect(
                    pencilX + 1,
                    pencilY + 1,
                   pencilSize - 3,
                   pencilSize - 3));

            DrawingHelper.DrawRectangleWithGuideline(
                drawingContext,
                null,
                borderPen,
                new Rect(
                   pencilX + 0,
                   pencilY + 0,
                   pencilSize - 1,
                   pencilSize - 1));

        }

        /// <summary>
        /// Draws the selection tint and the frame around the sprite. The cursor counts as "over" it
        /// only when the tool does not target sprites, and either a stroke is in progress or the
        /// cursor lies inside the bounds.
        /// </summary>
        private void DrawFrame(
            DrawingContext drawingContext,
            ref Vector2I p,
            ref Rect2I spriteBounds)
        {
            var zoom = this.screen.Zoom;

            var width = spriteBounds.SizeX*zoom;
            var height = spriteBounds.SizeY*zoom;

            var hasSpriteTool = (Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Sprite) != 0;

            var mouseIsOver = !hasSpriteTool &&
                              (Workspace.Instance.Toolbox.IsDrawing || spriteBounds.Contains(p));

            var anySelected = screen.Source.SelectedOrFocusedSprites.Any();
            var selected = this.screen.Source.SelectedSprites.Contains(this.sprite);
            var focused = this.sprite == this.screen.Source.FocusedSprite;

            // The tint is left off the focused sprite while the mouse is over it, so the pixels
            // being edited are not covered.
            if (selected && (!focused || !mouseIsOver))
            {
                var selectedStart = System.Windows.Media.Colors.White;
                var selectedEnd = System.Windows.Media.Colors.CornflowerBlue;

                selectedStart.ScA = 0.25f;
                selectedEnd.ScA = 0.75f;

                var backgroundBrush = new LinearGradientBrush(selectedStart, selectedEnd, 90);

                drawingContext.DrawRectangle(
                    backgroundBrush,
                    null,
                    new Rect(0, 0, width, height));
            }

            var borderColor = System.Windows.Media.Colors.Transparent;

            // Focus is checked last, so a sprite that is both selected and focused gets the pink
            // border.
            if (selected) borderColor = System.Windows.Media.Colors.Black;
            if (focused) borderColor = System.Windows.Media.Colors.HotPink;

            if (selected || focused)
            {
                var pen = new System.Windows.Media.Pen(
                    new System.Windows.Media.SolidColorBrush(borderColor),
                    zoom);

                // A pen of width zoom is centred on its path. Offsetting the rectangle by -zoom/2
                // and enlarging it by zoom puts the stroke just outside the sprite. For zoom 4,
                // the path starts at -2 and the stroke covers -4 to 0 on the left and width to
                // width+4 on the right.
                if (zoom > 1)
                {
                    var borderOffset = zoom > 1 ? -zoom/2 : 0;

                    drawingContext.DrawRectangle(
                        null,
                        pen,
                        new Rect(
                            borderOffset,
                            borderOffset,
                            width + zoom,
                            height + zoom));
                }
                else
                {
                    //Pen will be shifed by 0.5 because of antialiasing. It have to be drawed with hand.
                    DrawingHelper.DrawRectangleWithGuideline(
                        drawingContext,
                        null,
                        pen,
                        new Rect(
                            -1,
                            -1,
                            width + 1,
                            height + 1));
                }
            }
        }

        /// <summary>
        /// Labels are hidden while drawing, and when the tool edits neither the bitmap nor the
        /// region.
        /// </summary>
        private void DrawLabels(
            DrawingContext drawingContext,
            ref Vector2I p,
            ref Rect2I spriteBounds)
        {
            if ((Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Bitmap) <= 0 &&
                (Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Region) <= 0)
            {
                return;
            }

            if (Workspace.Instance.Toolbox.IsDrawing)
            {
                return;
            }

            var zoom = this.screen.Zoom;
            // The first label box starts one sprite pixel right of and below the cursor's cell, so
            // it does not cover the pixel being pointed at.
            var x = (p.X - spriteBounds.X1)*zoom + zoom*1.0;
            var y = (p.Y - spriteBounds.Y1)*zoom + zoom*1.0;

            foreach (var value in MakeLabels())
            {
                var formattedText = new FormattedText(
                    value,
                    CultureInfo.InvariantCulture,
                    System.Windows.FlowDirection.LeftToRight,
                    new Typeface(
                        new System.Windows.Media.FontFamily("GlobalMonospace.CompositeFont"),
                        System.Windows.FontStyles.Normal,
                        System.Windows.FontWeights.Normal,
                        System.Windows.FontStretches.Normal),
                    16.0,
                    System.Windows.Media.Brushes.White);

                // Each box has a translucent black background, 8 pixels of padding left and right
                // and 2 above and below. The next box starts 12 pixels below the text: 4 pixels of
                // box padding plus an 8-pixel gap.
                DrawingHelper.DrawRectangleWithGuideline(
                    drawingContext,
                    new SolidColorBrush(System.Windows.Media.Color.FromArgb(96, 0, 0, 0)),
                    null,
                    new Rect(
                        x,
                        y,
                        formattedText.Width + 16,
                        formattedText.Height + 4));

                drawingContext.DrawText(
                    formattedText,
                    new Point(x + 8, y + 2));

                y += formattedText.Height + 8 + 4;
            }
        }

        /// <summary>
        /// Builds the tile brush and the filled geometry for the region at zoom 8 and above. If it
        /// returns early, regionGeometry stays null and DrawRegion skips drawing.
        /// </summary>
        private void MakeRegionGeometry()
        {
            if (this.region == null || !this.region.HasSelection) return;

            var zoom = this.screen.Zoom;
            if (zoom < 8) return;

            #region Setup regionGeometryBrush

            // A tool that paints the bitmap but not the region marks the pixels outside the
            // selection. For that case the region is copied before inverting, so the shared region
            // is not changed. If inverting leaves no selection, nothing is built.
            var isInverted = (Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Bitmap) > 0 &&
                              (Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Region) == 0;

            var used = this.region;

            if (isInverted)
            {
                used = this.region.Copy();
                used.Invert();
            }
            if (!used.HasSelection) return;

            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                // The inverted pattern is an X cross, with thinner white strokes on top of black
                // ones. The normal pattern is a dot. At zoom 8, middle is 4, and the dot has a
                // black radius of 2.8 around a white radius of 2.0.
                if (isInverted)
                {
                    var black = new SolidColorBrush(Colors.Black);
                    var white = new SolidColorBrush(Colors.White);

                    var blackPen = new Pen(black, zoom*0.2);
                    var whitePen = new Pen(white, zoom*0.1);

                    dc.DrawLine(blackPen, new Point(0, 0), new Point(zoom, zoom));
                    dc.DrawLine(blackPen, new Point(zoom, 0), new Point(0, zoom));
                    dc.DrawLine(whitePen, new Point(0, 0), new Point(zoom, zoom));
                    dc.DrawLine(whitePen, new Point(zoom, 0), new Point(0, zoom));
                }
                else
                {
                    var black = new SolidColorBrush(Colors.Black);
                    var white = new SolidColorBrush(Colors.White);

                    var middle = zoom/2;
                    var outerRadius = middle*0.7;
                    var innerRadius = middle*0.5;

                    dc.DrawEllipse(black, null, new Point(middle, middle), outerRadius, outerRadius);
                    dc.DrawEllipse(white, null, new Point(middle, middle), innerRadius, innerRadius);
                }
            }

            // The pattern is rendered into a zoom×zoom bitmap and tiled in absolute units, so one
            // tile falls on each sprite pixel. The bitmap and brush are frozen so they can be
            // cached and reused across renders.
            var patternBitmap = new RenderTargetBitmap(zoom, zoom, 96, 96, System.Windows.Media.PixelFormats.Default);
            patternBitmap.Render(visual);
            patternBitmap.Freeze();

            this.regionGeometryBrush = new ImageBrush(patternBitmap)
                {
                    Stretch = System.Windows.Media.Stretch.None,
                    TileMode = TileMode.Tile,
                    Viewport = new Rect(0, 0, zoom, zoom),
                    ViewportUnits = BrushMappingMode.Absolute,
                };

            this.regionGeometryBrush.Freeze();

            #endregion

            // The stopwatch bounds how long the geometry build may run, which is checked after
            // each emitted run below.
            this.stopwatch.Restart();
                
            var geometry = new StreamGeometry();
            using (var gc = geometry.Open())
            {
                // Merges horizontally adjacent selected points into runs, and emits one filled
                // rectangle figure per run. First() needs at least one point, and the HasSelection
                // check above guards that.
                var slice = used.SelectionPoints;

                var p = slice.First();
                // A sentinel point is appended to the sequence so that the last real run is
                // flushed inside the loop.
                var next = new Vector2I(Int32.MinValue, Int32.MinValue);

                var minimumX = p.X;
                var minimumY = p.Y;
                var drawnX = minimumX;
                var drawnWidth = 0;

                // minimumX and minimumY hold the point expected next in the current run. For
                // points (2,5),(3,5),(4,5),(7,5): the run grows to width 3, then (7,5) breaks it
                // and a rectangle covering x 2 to 5 on row 5 is emitted. A run then restarts at 7
                // and is flushed by the sentinel.
                foreach (var q in slice.Concat(new[] { next }))
                {
                    if (q.X != minimumX || q.Y != minimumY)
                    {
                        var x1 = drawnX * zoom;
                        var x2 = (drawnX + drawnWidth) * zoom;


                        var y1 = minimumY * zoom;
                        var y2 = y1 + zoom;

                        // Figures are filled and closed, and their edges are not stroked.
                        // DrawRegion passes no pen, so only the pattern fill shows.
                        gc.BeginFigure(
                            new Point(x1, y1),
                            true,
                            true);

                        gc.PolyLineTo(
                            new[]
                                {
                                    new Point(x2, y1),
                                    new Point(x2, y2),
                                    new Point(x1, y2),
                                },
                            false,
                            false);

                        minimumX = q.X;
                        minimumY = q.Y;

                        drawnX = q.X;
                        drawnWidth = 1;
                        
                        // Once 50 ms have passed, the loop stops and keeps only the runs emitted
                        // so far. That partial geometry stays cached until the next invalidation.
                        if (stopwatch.ElapsedMilliseconds >= 50)
                        {
                            break;
                        }

                        ++minimumX;
                        continue;
                    }

                    ++drawnWidth;
                    ++minimumX;
                }
            }

            geometry.Freeze();
            this.stopwatch.Stop();

            this.regionGeometry = geometry;
        }

        /// <summary>
        /// Produced lazily while DrawLabels iterates. The first entry is always the tool's name. A
        /// warning follows only for palette-targeting tools that cannot draw the current colour
        /// into the sprite's palette, or into the image's palette when the sprite has none.
        /// </summary>
        private IEnumerable<string> MakeLabels()
        {
            yield return ToLabel(Workspace.Instance.Toolbox.SelectedTool.ToolCode);

            if ((Workspace.Instance.Toolbox.SelectedTool.ToolTargets & ToolTargets.Palette) != 0)
            {
                if (!Workspace.Instance.Toolbox.IsColorDrawable(this.sprite.Palette ?? this.sprite.Image.Palette))
                {
                    yield return MessageTexts.CanNotNewColor;
                }
            }
        }
    }
}
