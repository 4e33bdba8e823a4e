using System;

using PelneVan.Core;
using PelneVan.Media;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.Model
{
    /// <summary>
    /// Provides a set of tools, and stores tool states.
    /// </summary>
    public class Toolbox
    {
        private Project project;
        private int selectedToolIndex;
        private Vector2I cursorPosition;
        private Rgba32Color color;
        private byte colorIndex;
        private bool isCanceled;
        private Vector2I drawingPoint1;
        private Vector2I drawingPoint2;
        private bool hasFloating;
        private Tool temporarySelectedTool;
        private int temporaryPreviousToolIndex;



        #region Bounds

        private Observer toolObserver;
        private Observer temporarySelectedToolObserver;
        private Observer projectObserver;
        private Observer paletteObserver;

        #endregion



        /// <summary>
        /// Initializes a new instance of the Toolbox class.
        /// </summary>
        /// <remarks>
        /// Default tool is Pencil.
        /// </remarks>
        public Toolbox()
        {
            // Created first, because the tools receive this Toolbox and the loop below subscribes
            // to them.
            this.Toolset = new Toolset(this);

            this.toolObserver = new Observer();

            // Every tool is subscribed, not just the selected one, so Toolbox events fire
            // whichever tool raises them. The C# event handlers are never removed.
            Action<Tool> attachToolHandlers=delegate(Tool tool)
                {
                    tool.StateChanged+=Tool_StateChanged;
                    tool.OperationStarted+=Tool_OperationStarted;
                    tool.Drawing+=Tool_Drawing;

                    this.toolObserver.Attach(tool.Done, delegate
                        {
                            this.OperationCompleted.Notify(this, NotifyArgs.Empty);
                        });
                    this.toolObserver.Attach(tool.Canceled, delegate
                        {
                            this.OperationCanceled.Notify(this, NotifyArgs.Empty);
                        });
                };

            foreach (Tool tool in this.Toolset.Tools)
            {
                attachToolHandlers(tool);
            }

            // Assigned to the field directly: the setter would notify SelectedToolIndexChanged,
            // which isn't created until below. This assumes Toolset holds at least two tools.
            this.selectedToolIndex=1;
            this.color=Rgba32Colors.Black;
            this.IsColorPickingEnabled=true;

            this.SpritePicker=new SpritePicker();

            this.SelectedToolIndexChanged=new Subject<NotifyArgs>();
            this.CursorPositionChanged=new Subject<NotifyArgs>();
            this.ColorChanged=new Subject<NotifyArgs>();
            this.ColorIndexChanged=new Subject<NotifyArgs>();

            this.StateChanged=new Subject<NotifyArgs>();
            this.OperationStarted=new Subject<NotifyArgs>();
            this.Drawing=new Subject<NotifyArgs>();
            this.OperationCompleted=new Subject<NotifyArgs>();
            this.OperationCanceled=new Subject<NotifyArgs>();
            { // bitmap, palette and region bound.
                Vector2I defaultSize=new Vector2I(32, 32);

                this.DrawingPalette=new ColorPalette();
                this.DrawingBitmap=new Bitmap(defaultSize);
                this.DrawingRegion=new Region(defaultSize);

                this.FloatingBitmap=new Bitmap(defaultSize);
                this.FloatingRegion=new Region(defaultSize);
            }
        }



        #region Targets

        /// <summary>
        /// Gets or sets the Project instance associated with this instance.
        /// </summary>
        public Project Project
        {
            get
            {
                return this.project;
            }
            set
            {
                // Old project and palette handlers are detached before switching, so the previous
                // project's events stop reaching this toolbox.
                if (value!=this.project)
                {
                    { // detach old event handlers.
                        if (this.project!=null)
                        {
                            this.projectObserver.DetachAll();
                            this.projectObserver=null;
                        }
                        if (this.paletteObserver!=null)
                        {
                            this.paletteObserver.DetachAll();
                            this.paletteObserver=null;
                        }
                    }

                    this.project=value;

                    { // attach new event handlers.
                        if (this.project!=null)
                        {
                            this.projectObserver=new Observer();

                            // A new focused palette replaces the palette observer and re-raises
                            // color notifications, because IndexColor depends on that palette.
                            this.projectObserver.Attach(this.project.FocusedPaletteChanged, 
                                delegate (Object sender, NotifyArgs args)
                                {
                                    { // detach previous color state changed observer.
                                        if (this.paletteObserver!=null)
                                        {
                                            this.paletteObserver.DetachAll();
                                            this.paletteObserver=null;
                                        }
                                    }

                                    ColorPalette focusedPalette=this.project.FocusedPalette;
                                    if (focusedPalette!=null)
                                    { // attach new color state changed observer.
                                        this.paletteObserver=new Observer();

                                        this.paletteObserver.Attach(focusedPalette.ColorChanged, 
                                            delegate (Object a, NotifyArgs b)
                                            {
                                                // A palette color edit changes IndexColor even
                                                // though the color and colorIndex fields are
                                                // unchanged, so both notifications are raised.
                                                this.ColorChanged.Notify(this, NotifyArgs.Empty);
                                                this.ColorIndexChanged.Notify(this, NotifyArgs.Empty);
                                            });
                                    }

                                    this.ColorChanged.Notify(this, NotifyArgs.Empty);
                                    this.ColorIndexChanged.Notify(this, NotifyArgs.Empty);
                                });
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Gets a set of tools.
        /// </summary>
        public Toolset Toolset
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets selected tool.
        /// </summary>
        public Tool SelectedTool
        {
            get
            {
                // Indexes without a check. The setter's clamp keeps selectedToolIndex in range.
                return this.Toolset.Tools[this.selectedToolIndex];
            }
            set
            {
                if (value != this.SelectedTool)
                {
                    if (value==null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    int toolIndex=this.Toolset.Tools.IndexOf(value);
                    if (toolIndex<0)
                    {
                        throw new ArgumentException("Cannot set a unknown tool.", "value");
                    }

                    // Goes through SelectedToolIndex, so the clamp and change notification apply.
                    this.SelectedToolIndex=toolIndex;
                }
            }
        }

        /// <summary>
        /// Gets or sets selected tool index.
        /// </summary>
        public Int32 SelectedToolIndex
        {
            get
            {
                return this.selectedToolIndex;
            }
            set
            {
                { // clamp value.
                    // For example, with 5 tools, 9 becomes 4 and -3 becomes 0.
                    value=MathHelper.Clamp(value, 0, this.Toolset.Tools.Count-1);
                }

                if (value!=this.selectedToolIndex)
                {
                    this.selectedToolIndex=value;
                    this.SelectedToolIndexChanged.Notify(this, NotifyArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when SelectedToolIndex is changed.
        /// </summary>
        public Subject<NotifyArgs> SelectedToolIndexChanged
        {
            get;
            private set;
        }



        /// <summary>
        /// Gets or sets cursor position.
        /// </summary>
        public Vector2I CursorPosition
        {
            get
            {
                return this.cursorPosition;
            }
            set
            {
                // Like the other setters here, this notifies only when the value actually changes.
                if (value!=this.cursorPosition)
                {
                    this.cursorPosition=value;
                    this.CursorPositionChanged.Notify(this, NotifyArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when CursorPosition is changed.
        /// </summary>
        public Subject<NotifyArgs> CursorPositionChanged
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a color.
        /// </summary>
        public Rgba32Color Color
        {
            get
            {
                return this.color;
            }
            set
            {
                if (value!=this.color)
                {
                    this.color=value;
                    this.ColorChanged.Notify(this, NotifyArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when Color is changed.
        /// </summary>
        public Subject<NotifyArgs> ColorChanged
        {
            get;
            private set;
        }

        /// <summary>
        /// Index for the colorv selected.
        /// </summary>
        public Byte ColorIndex
        {
            get
            {
                return this.colorIndex;
            }
            set
            {
                if (value!=this.colorIndex)
                {
                    this.colorIndex=value;
                    this.ColorIndexChanged.Notify(this, NotifyArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when ColorIndex is changed.
        /// </summary>
        public Subject<NotifyArgs> ColorIndexChanged
        {
            get;
            private set;
        }

        /// <summary>
        /// Color for the index in current palette.
        /// </summary>
        public Rgba32Color IndexColor
        {
            get
            {
                // Reads the project's focused palette, not DrawingPalette. Returns transparent
                // when there is no project or palette.
                if (this.project==null)
                {
                    return Rgba32Colors.Transparent;
                }

                ColorPalette palette=this.project.FocusedPalette;
                if (palette==null)
                {
                    return Rgba32Colors.Transparent;
                }

                return palette.GetColor(this.colorIndex);
            }
        }

        /// <remarks>
        /// Set to false, will disable all color picking shortcut during sprite drawing.
        /// </remarks>
        public Boolean IsColorPickingEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Gets ctrl key state.
        /// </summary>
        public Boolean IsCtrlDown
        {
            get;
            set;
        }

        /// <summary>
        /// Gets Shift key state.
        /// </summary>
        public Boolean IsShiftDown
        {
            get;
            set;
        }



        /// <summary>
        /// Gets a value indicating whether the tool is operating.
        /// </summary>
        public Boolean IsDrawing
        {
            get
            {
                // Reflects whichever tool is currently selected, including a temporary tool.
                return this.SelectedTool.IsDrawing;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the input operation is canceled.
        /// </summary>
        public Boolean IsCanceled
        {
            get
            {
                return this.isCanceled;
            }
        }

        /// <summary>
        /// Gets first sprite working point.
        /// </summary>
        public Vector2I DrawingPoint1
        {
            get
            {
                return this.drawingPoint1;
            }
        }

        /// <summary>
        /// Gets second sprite working point.
        /// </summary>
        public Vector2I DrawingPoint2
        {
            get
            {
                return this.drawingPoint2;
            }
        }

        /// <summary>
        /// Gets sprite working bounds.
        /// </summary>
        public Rect2I DrawingBounds
        {
            get
            {
                if (this.project==null)
                {
                    return Rect2I.Zero;
                }

                // The two points are inclusive corners. For example, (2,3) and (5,3) give a bounds
                // at (2,3) with size (4,1).
                Rect2I bounds=Rect2I.CreateBounds(this.drawingPoint1, this.drawingPoint2);
                {
                    bounds.Size+=1; // contains last point.
                }
                return bounds;
            }
        }

        /// <summary>
        /// Gets a palette.
        /// </summary>
        public ColorPalette DrawingPalette
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the bitmap that is being populated.
        /// </summary>
        public Bitmap DrawingBitmap
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets region bounds that is working.
        /// </summary>
        public Region DrawingRegion
        {
            get;
            private set;
        }



        /// <summary>
        /// Gets a value indicating whether the operation has floating.
        /// </summary>
        public Boolean HasFloating
        {
            get
            {
                return this.hasFloating;
            }
            private set
            {
                // Floating state changes are announced through StateChanged.
                if (value!=this.hasFloating)
                {
                    this.hasFloating=value;
                    this.StateChanged.Notify(this, NotifyArgs.Empty);
                }
            }
        }

        /// <remarks>
        /// Bitmap to be editable.
        /// </remarks>
        public Bitmap FloatingBitmap
        {
            get;
            private set;
        }

        /// <remarks>
        /// Region to be editable.
        /// </remarks>
        public Region FloatingRegion
        {
            get;
            private set;
        }

        /// <remarks>
        /// Fllating element relative movement.
        /// </remarks>
        public Vector2I FloatingDelta
        {
            get;set;
        }



        /// <summary>
        /// Gets or sets a operation that is associated with the current state.
        /// </summary>
        public ToolOperationCode OperationCode
        {
            get;set;
        }

        /// <summary>
        /// Gets or sets a operation with undoable support.
        /// </summary>
        public UndoableOperation Operation
        {
            get;set;
        }



        /// <summary>
        /// Gets a sprite picker tool.
        /// </summary>
        public SpritePicker SpritePicker
        {
            get; 
            private set;
        }

        /// <summary>
        /// Gets or sets a selected temporary tool.
        /// </summary>
        public Tool TemporarySelectedTool
        {
            get
            {
                return this.temporarySelectedTool;
            }
            set
            {
                if (value!=this.temporarySelectedTool)
                {
                    // Only one temporary tool can be active. Setting a different tool, or null,
                    // while one is active throws. The tool's own Done or Canceled clears it.
                    if (this.temporarySelectedTool!=null)
                    {
                        throw new InvalidOperationException("Cannot set a value.");
                    }

                    this.temporarySelectedTool=value;

                    if (this.temporarySelectedTool!=null)
                    {
                        Action updateSelectedTemporaryTool=delegate
                            {
                                // The previous tool is restored before the temporary tool is
                                // cleared, so SelectedToolIndexChanged handlers still see it as
                                // set.
                                this.SelectedToolIndex=this.temporaryPreviousToolIndex;

                                this.temporarySelectedTool=null;
                                this.temporarySelectedToolObserver.DetachAll();
                                this.temporarySelectedToolObserver=null;
                            };

                        this.temporarySelectedToolObserver=new Observer();
                        this.temporarySelectedToolObserver.Attach(this.temporarySelectedTool.Done, delegate
                            {
                                updateSelectedTemporaryTool();
                            });
                        this.temporarySelectedToolObserver.Attach(this.temporarySelectedTool.Canceled, delegate
                            {
                                updateSelectedTemporaryTool();
                            });
                    }
                    
                    if (this.temporarySelectedTool!=null)
                    {
                        // The previous index is saved before switching, so the restore returns to
                        // the tool that was active.
                        this.temporaryPreviousToolIndex=this.selectedToolIndex;

                        // IndexOf gives -1 for a tool outside Toolset, which the clamp turns into
                        // index 0.
                        this.SelectedToolIndex=this.Toolset.Tools.IndexOf(this.temporarySelectedTool);
                    }
                }
            }
        }



        /// <summary>
        /// Occurs when drawing state is changed completely or canceled.
        /// </summary>
        public Subject<NotifyArgs> StateChanged
        {
            get;
            private set;
        }

        /// <summary>
        /// Occurs when the drawing process is started.
        /// </summary>
        public Subject<NotifyArgs> OperationStarted
        {
            get;
            private set;
        }

        /// <summary>
        /// Occurs when the image is updated.
        /// </summary>
        public Subject<NotifyArgs> Drawing
        {
            get;
            private set;
        }

        /// <summary>
        /// Occurs when the drawing process is completed.
        /// </summary>
        public Subject<NotifyArgs> OperationCompleted
        {
            get;
            private set;
        }

        /// <summary>
        /// Occurs when the drawing process is canceled.
        /// </summary>
        public Subject<NotifyArgs> OperationCanceled
        {
            get;
            private set;
        }

        #endregion



        #region Methods

        /// <summary>
        /// Gets a value indicating current color can be drawn.
        /// </summary>
        public Boolean IsColorDrawable(ColorPalette palette)
        {
            if (palette==null)
            {
                return false;
            }

            if (this.project==null)
            {
                return false;
            }

            // find color.
            Int32 colorIndex=palette.FindColor(this.Color);
            if (colorIndex>=0)
            {
                return true;
            }

            // find empty color.
            colorIndex=this.project.FindFirstEmptyColorIndex(palette);
            if (colorIndex>=0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates a color data for drawing.
        /// </summary>
        public ToolColorData MakeColorData(ColorPalette palette)
        {
            if (palette==null)
            {
                return null;
            }

            if (this.project==null)
            {
                return null;
            }

            Boolean isNewColor=false;

            // find color.
            Int32 colorIndex=palette.FindColor(this.Color);
            if (colorIndex<0)
            {
                // find empty color.
                isNewColor=(colorIndex=this.project.FindFirstEmptyColorIndex(palette))>=0;
            }

            if (colorIndex<0)
            {
                return null;
            }

            return new ToolColorData
                    {
                        ColorIndex=(Byte)colorIndex,
                        Color=this.Color,
                        IsNewColor=isNewColor,
                    };
        }



        /// <summary>
        /// Clears working bounds.
        /// </summary>
        public void ClearDrawingBounds()
        {
            this.drawingPoint1=Vector2I.Zero;
            this.drawingPoint2=Vector2I.Zero;
        }

        /// <summary>
        /// Begins a working bounds.
        /// </summary>
        public void BeginDrawingBounds(Vector2I point)
        {
            this.drawingPoint1=point;
            this.drawingPoint2=point;
        }

        /// <summary>
        /// Closes a working bounds.
        /// </summary>
        public void CloseDrawingBounds(Vector2I point)
        {
            this.drawingPoint2=point;
        }



        /// <summary>
        /// Initializes drawing bitmap and palette.
        /// </summary>
        public void InitializeDrawing(Bitmap bitmap, ColorPalette palette)
        {
            if (bitmap==null)
            {
                throw new ArgumentNullException("bitmap");
            }

            if (palette==null)
            {
                throw new ArgumentNullException("palette");
            }

            // The bitmap is refused while a tool is drawing, because it is that tool's working
            // copy.
            if (this.IsDrawing==true)
            {
                throw new InvalidOperationException("Cannot initialize the drawing bitmap.");
            }

            // ClosePaint sits in finally, so a failed resize or fill still ends the paint.
            this.DrawingBitmap.BeginPaint();
            try
            {
                Vector2I sourceSize=this.DrawingBitmap.Size;
                Vector2I destSize=bitmap.Size;

                // sync size.
                if (destSize!=sourceSize)
                {
                    this.DrawingBitmap.Resize(destSize, palette.BackgroundColorIndex);
                }

                // sync pixels.
                this.DrawingBitmap.Fill(bitmap);
            }
            finally
            {
                this.DrawingBitmap.ClosePaint();
            }

            // sync colors.
            this.DrawingPalette.Fill(palette);
        }

        /// <summary>
        /// Initializes a drawing region to current image.
        /// </summary>
        public void InitializeDrawingRegion(Image image)
        {
            if (image==null)
            {
                throw new ArgumentNullException("image");
            }

            if (this.IsDrawing==true)
            {
                throw new InvalidOperationException("Cannot initialize the drawing region.");
            }

            // synchronize size.
            this.DrawingRegion.Size=image.Size;

            // copy bounds.
            if (image.Region!=null)
            {
                this.DrawingRegion.Draw(image.Region);
            }
            else
            {
                this.DrawingRegion.Clear();
            }
        }

        /// <summary>
        /// Starts a floating using DrawingBitmap and DrawingRegion.
        /// </summary>
        public void StartFloating()
        {
            // Refused while drawing, because the floating copies are rebuilt from the drawing
            // bitmap and region.
            if (this.IsDrawing==true)
            {
                throw new InvalidOperationException("Cannot initialize the drawing region.");
            }

            // synchronize bounds.
            {
                // The region is copied before the bitmap, because the bitmap is sized from it.
                this.FloatingRegion.Size=this.DrawingRegion.Size;
                this.FloatingRegion.Draw(this.DrawingRegion);
            }

            // synchronize bitmap.
            this.FloatingBitmap.BeginPaint();
            try
            {
                Vector2I sourceSize=this.FloatingBitmap.Size;
                Vector2I destSize=this.FloatingRegion.Size;

                // sync size.
                if (destSize!=sourceSize)
                {
                    this.FloatingBitmap.Resize(destSize, this.DrawingPalette.BackgroundColorIndex);
                }

                // sync pixels.
                this.FloatingBitmap.Fill(this.DrawingBitmap);
            }
            finally
            {
                this.FloatingBitmap.ClosePaint();
            }

            // clear relative.
            this.FloatingDelta=Vector2I.Zero;
            // Set last, so StateChanged subscribers see the floating bitmap, region and delta
            // already populated.
            this.HasFloating=true;
        }

        /// <summary>
        /// Stops floating.
        /// </summary>
        public void StopFloating()
        {
            this.HasFloating=false;
        }



        /// <summary>
        /// Grabs a palette index.
        /// </summary>
        public void PickColor()
        {
            if (this.IsColorPickingEnabled==false)
            {
                return;
            }

            // Picking needs a tool that targets bitmaps. With the sprite picker selected, for
            // example, nothing is picked.
            if ((this.SelectedTool.ToolTargets&ToolTargets.Bitmap)==0)
            {
                return;
            }

            if (this.project==null)
            {
                return;
            }

            Screen screen=this.project.FocusedScreen;
            if (screen==null)
            {
                return;
            }

            Sprite sprite=ScreenHelper.PickSprite(this.project, cursorPosition);

            if (sprite==null)
            { // placed on empty side.
                // With a transparent background, empty space picks the focused sprite's background
                // entry. Otherwise it falls back to the screen background with index 0.
                if (screen.TransparentBackground==true)
                { // transparent background (use from current)
                    Sprite referenceSprite=screen.FocusedSprite;
                    if (referenceSprite!=null)
                    {
                        ColorPalette palette=referenceSprite.Palette??referenceSprite.Image.Palette;
                        if (palette!=null)
                        {
                            { // color
                                this.Color=palette.GetColor(palette.BackgroundColorIndex);
                            }

                            { // index
                                this.ColorIndex=palette.BackgroundColorIndex;
                            }

                            return;
                        }
                    }
                }

                // selected an empty sprite.
                this.Color=screen.BackgroundColor;
                this.ColorIndex=0;
                return;
            }

            // The sprite's own palette overrides its image's palette, as in TextureCache.
            ColorPalette sourcePalette=sprite.Palette??sprite.Image.Palette;
            if (sourcePalette==null)
            {
                return;
            }

            // Converts to sprite-local coordinates. For example, cursor (10,7) on a sprite at
            // (8,4) gives (2,3).
            Vector2I relative=this.cursorPosition-sprite.Location;
            Int32 pixel=sprite.Image.Bitmap.GetPixel(relative);
            // A negative pixel value leaves Color and ColorIndex unchanged.
            if (pixel>=0)
            {
                { // color
                    this.Color=sourcePalette.GetColor((Byte)pixel);
                }

                { // index
                    this.ColorIndex=(Byte)pixel;
                }
            }
        }

        #endregion



        #region Events

        private void Tool_StateChanged(Object sender, EventArgs e)
        {
            // Reads the selected tool rather than the sender, since every tool is subscribed.
            this.isCanceled=this.SelectedTool.IsCanceled;
            this.StateChanged.Notify(this, NotifyArgs.Empty);
        }

        /// <summary>
        /// Handles the OperationStarted event of the selected tool.
        /// </summary>
        private void Tool_OperationStarted(Object sender, EventArgs e)
        {
            this.OperationStarted.Notify(this, NotifyArgs.Empty);
        }

        /// <summary>
        /// Handles the Drawing event of the selected tool.
        /// </summary>
        private void Tool_Drawing(Object sender, EventArgs e)
        {
            // notify image drawing update.
            this.Drawing.Notify(this, NotifyArgs.Empty);
        }

        #endregion
    }
}
