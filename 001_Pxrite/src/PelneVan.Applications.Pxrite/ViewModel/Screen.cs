/*
 * Wraps one screen model for display in the editor. It mirrors the model's title, size and
 * background into bindable properties, keeps a zoom step from a fixed table with matching scale
 * transforms, and lists the clip frames and sprites drawn on the screen. One observer turns model
 * and toolbox events into property change notifications. Background brushes are cached until a
 * color or transparency change clears them. UpdateObjects rebuilds the drawn objects, frames first
 * and then sprites, and numbers their Z-indices in that order.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PelneVan.Core;
using PelneVan.Media;
using PelneVan.Media.Wpf;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.ViewModel
{
    // Represents screen.
    public class Screen : ViewModelBase
    {
        // Model.
        private readonly Model.Screen source;

        // Observable sprites in the screen.
        private readonly ObservableCollection<object> objects;
        /// <summary>
        /// Read-only wrapper handed out through Objects, so only this class changes the list.
        /// </summary>
        private readonly ReadOnlyObservableCollection<object> objectsReadOnly;

        // Cache of sprite view models.
        private readonly ViewCache<Model.Sprite, ViewModel.Sprite> spriteCache;

        // Observer.
        private readonly Observer observer;

        // To fit the BitmapScalingMode.NearestNeighbor.
        private static readonly int[] zooms = new int[] { 1, 2, 4, 6, 8, 10, 12, 14, 16, 18, 20, 24, 28, 32, 48, 64 };
        /// <summary>
        /// Holds an index into zooms, not the factor itself; the setter keeps it within 0 to
        /// zooms.Length - 1.
        /// </summary>
        private int zoomIndex;
        /// <summary>
        /// These transforms are reused; each read of Scaling or Unscaling writes the current zoom
        /// into them.
        /// </summary>
        private ScaleTransform scaling;
        private ScaleTransform unscaling;

        // Scroll position.
        private Point scrollPosition;

        // Cache.
        private Brush background;
        /// <summary>
        /// Cached separately from background, so the main view and the thumbnail get distinct brush
        /// instances of the same color.
        /// </summary>
        private Brush thumbnailBackground;

        // Constructor.
        public Screen(Model.Screen source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            this.source = source;
            this.objects = new ObservableCollection<object>();
            this.objectsReadOnly = new ReadOnlyObservableCollection<object>(this.objects);

            // Sprite view model cache.
            this.spriteCache = new ViewCache<Model.Sprite, ViewModel.Sprite>
            {
                CreateView = model => new ViewModel.Sprite(model)
            };
            // Ties the cache to the model's sprite collection; UpdateObjects reads the sprite view
            // models from it.
            this.spriteCache.Attach(this.source.Sprites);

            // Observer.
            this.observer = new Observer();
            // BackgroundFading depends on the selected tool rather than on this screen, so it is
            // re-announced on every tool change.
            this.observer.Attach(Workspace.Instance.Toolbox.SelectedToolIndexChanged, (sender, args) =>
            {
                this.OnPropertyChanged(new PropertyChangedEventArgs("BackgroundFading"));
            });
            // DocumentTitle returns Title, so both are announced together.
            this.observer.Attach(this.source.Info.TitleChanged, (sender, args) =>
            {
                this.OnPropertyChanged(new PropertyChangedEventArgs("Title"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("DocumentTitle"));
            });
            // ThumbnailWidth and ThumbnailHeight are derived from the model size through
            // ThumbnailSize, so they change with it.
            this.observer.Attach(this.source.SizeChanged, (sender, args) =>
            {
                this.OnPropertyChanged(new PropertyChangedEventArgs("Width"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("Height"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("SizeText"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("ThumbnailWidth"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("ThumbnailHeight"));
            });
            // Both background color and transparency feed MakeBackground, so either change drops
            // the cached brushes.
            this.observer.Attach(this.source.BackgroundColorChanged, (sender, args) =>
            {
                this.InvalidateBackground();
            });
            this.observer.Attach(this.source.TransparentBackgroundChanged, (sender, args) =>
            {
                this.InvalidateBackground();
            });

            // Starts at zoom 10, which is index 5 in the table. The value 10 has to stay in zooms:
            // otherwise IndexOf returns -1 and Zoom would read outside the array.
            this.zoomIndex = Array.IndexOf(Screen.zooms, 10);
            this.scaling = new ScaleTransform();
            this.unscaling = new ScaleTransform();
            this.scrollPosition = new Point(-10, -10);
            // Fills Objects once from the model's current clips and sprites; later changes take
            // another UpdateObjects call.
            this.UpdateObjects();
        }

        // Returns the model of this view model.
        public Model.Screen Source
        {
            get { return this.source; }
        }

        // Gets view title.
        public string Title
        {
            get { return UITextHelper.GetTitle(this.source.Info.Title); }
        }

        // Gets view title for a document title.
        public string DocumentTitle
        {
            get { return this.Title; }
        }

        // Gets width of the screen.
        public int Width
        {
            get { return this.source.Size.X; }
        }

        // Gets height of the screen.
        public int Height
        {
            get { return this.source.Size.Y; }
        }

        // Gets the size description.
        public string SizeText
        {
            get
            {
                Vector2I size = this.source.Size;
                return string.Format("{0} x {1}", size.X, size.Y);
            }
        }

        // Gets thumbnail width.
        public int ThumbnailWidth
        {
            get { return this.ThumbnailSize.X; }
        }

        // Gets thumbnail height.
        public int ThumbnailHeight
        {
            get { return this.ThumbnailSize.Y; }
        }

        // Gets magnification.
        public int Zoom
        {
            get { return Screen.zooms[this.zoomIndex]; }
        }

        // Gets and sets magnification index.
        public int ZoomIndex
        {
            get { return this.zoomIndex; }
            set
            {
                // Out-of-range values are clamped rather than rejected; e.g. 20 becomes 15, which
                // gives zoom 64, and -3 becomes 0, which gives zoom 1.
                int index = MathHelper.Clamp(value, 0, Screen.zooms.Length - 1);
                // No notifications are raised when the clamped index equals the current one, such
                // as zooming in again at the top step.
                if (index == this.zoomIndex)
                    return;

                this.zoomIndex = index;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Width"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("Height"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("ZoomIndex"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("Zoom"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("ZoomLabel"));
            }
        }

        // Gets zoom label.
        public string ZoomLabel
        {
            get { return string.Format("x {0}", this.Zoom); }
        }

        public Transform Scaling
        {
            get
            {
                // Writes the current zoom into the shared transform and returns that same
                // instance; e.g. at zoom 4 a screen 16 pixels wide spans 64 units.
                var zoom = this.Zoom;
                this.scaling.ScaleX = zoom;
                this.scaling.ScaleY = zoom;
                return this.scaling;
            }
        }

        // Gets a transform for screen space to client space.
        public Transform Unscaling
        {
            get
            {
                var zoom = this.Zoom;
                // Inverse of Scaling: at zoom 4 each axis scales by 0.25, which turns client
                // coordinates back into screen pixels.
                this.unscaling.ScaleX = 1.0 / zoom;
                this.unscaling.ScaleY = 1.0 / zoom;
                return this.unscaling;
            }
        }

        // Gets the index of the zoom next to the specified zoom.
        public int GetNextZoomIndex(int delta)
        {
            // Only computes an index and leaves zoomIndex unchanged; e.g. from index 15 a delta of
            // +1 stays 15, and from 0 a delta of -1 stays 0. The result is applied through
            // ZoomIndex.
            return MathHelper.Clamp(this.zoomIndex + delta, 0, Screen.zooms.Length - 1);
        }

        // Gets or sets scroll position.
        public Point ScrollPosition
        {
            get { return this.scrollPosition; }
            set
            {
                // An equal point returns early, so no notification is raised.
                if (value == this.scrollPosition)
                    return;

                this.scrollPosition = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("ScrollPosition"));
            }
        }

        // Gets sprites.
        public ReadOnlyObservableCollection<object> Objects
        {
            get { return this.objectsReadOnly; }
        }

        // Gets background brush.
        public Brush Background
        {
            // Built lazily on the first read and kept until InvalidateBackground sets the field
            // back to null.
            get { return this.background ?? (this.background = this.MakeBackground()); }
        }

        // Gets whether background brush is fading.
        public bool BackgroundFading
        {
            get
            {
                // True only while the sprite picker is the selected tool; the tool-change
                // subscription in the constructor keeps bindings current.
                return Workspace.Instance.Toolbox.SelectedTool == Workspace.Instance.Toolbox.Toolset.SpritePicker;
            }
        }

        // Gets brush for this view model thumbnail.
        public Brush ThumbnailBackground
        {
            get { return this.thumbnailBackground ?? (this.thumbnailBackground = this.MakeBackground()); }
        }

        // Gets thumbnail size.
        private Vector2I ThumbnailSize
        {
            get
            {
                // Derived from the screen size, with 64 by 48 passed as the thumbnail bound.
                return SizeHelper.GetThumbnailSize(this.source.Size, new Vector2I(64, 48));
            }
        }

        // Updates object list.
        public void UpdateObjects()
        {
            // Rebuilt from scratch, so removed frames or sprites disappear and the order follows
            // the model.
            this.objects.Clear();

            // Add all frames.
            var frames = this.source.Clips.SelectMany(x => x.Frames)
                .Select(x => Workspace.Instance.ClipList.GetViewModel(x));
            // Frame view models come from the workspace clip list, not from this screen's cache,
            // and are gathered across all clips in clip order.
            foreach (var frame in frames)
            {
                this.objects.Add(frame);
            }

            // Add all sprites.
            var sprites = this.source.Sprites.Select(x => this.spriteCache.Get(x));
            foreach (var sprite in sprites)
            {
                this.objects.Add(sprite);
            }

            // Z-indices are reassigned after every rebuild because positions in the list can
            // shift.
            this.UpdateZIndices();
        }

        // Updates Z-indices of sprites.
        private void UpdateZIndices()
        {
            // One counter runs through both loops; e.g. 2 frames and 3 sprites give the frames 0
            // and 1 and the sprites 2, 3 and 4, so every sprite gets a higher index than every
            // frame.
            var zIndex = 0;

            // Assign z-indices to animation clip frames.
            foreach (var frame in this.objects.OfType<AnimationClipFrame>())
            {
                frame.ZIndex = zIndex;
                zIndex++;
            }

            // Assign z-indices to sprites.
            foreach (var sprite in this.objects.OfType<Sprite>())
            {
                sprite.ZIndex = zIndex;
                zIndex++;
            }
        }

        // Invalidates background brush.
        private void InvalidateBackground()
        {
            // Nulling both fields makes the next read of Background or ThumbnailBackground call
            // MakeBackground again with the current model values.
            this.background = null;
            this.thumbnailBackground = null;
            this.OnPropertyChanged(new PropertyChangedEventArgs("Background"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("BackgroundFading"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("ThumbnailBackground"));
        }

        // Makes background brush.
        private Brush MakeBackground()
        {
            // Transparency sets only alpha to 0 and keeps the RGB values from the model, so
            // turning it off gives back the same color.
            var color = this.source.BackgroundColor.ToWpfColor();
            if (this.source.TransparentBackground)
                color.A = 0;

            return new SolidColorBrush(color);
        }
    }
}
