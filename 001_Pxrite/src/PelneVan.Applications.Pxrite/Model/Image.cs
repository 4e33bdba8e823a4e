namespace PelneVan.Applications.Pxrite.Model {
    using System;
    using PelneVan.Core;
    using PelneVan.Media;

    /// <summary>Represents an image.</summary>
    public class Image : ICloneableEntity<Image>, IHasPalette {
        /// <summary>
        /// Kept in a field so the handler lives as long as the Image; it is attached with
        /// AttachWeakHandler.
        /// </summary>
        private readonly NotifyHandler<NotifyArgs> bitmapSizeChanged;
        private readonly Metadata info;
        private readonly Bitmap bitmap;
        private readonly Subject<NotifyArgs> paletteChanged;
        private readonly Subject<NotifyArgs> regionChanged;
        private ColorPalette palette;
        private Region region;

        /// <summary>Initializes a new instance of the Image class.</summary>
        /// <param name="size">The image size.</param>
        public Image(Vector2I size)
            : this() {
            if (!Bitmap.IsValidSize(size)) {
                throw new ArgumentOutOfRangeException("size");
            }

            this.info = new Metadata();
            this.bitmap = new Bitmap(size);
            this.bitmap.SizeChanged.AttachWeakHandler(this.bitmapSizeChanged);
        }

        /// <summary>Initializes a new instance of the Image class.</summary>
        private Image(Image source)
            : this() {
            // Metadata, bitmap pixels and region are copied; the palette is shared by reference.
            this.info = source.info.CreateCopy();
            this.bitmap = new Bitmap(source.Size);
            this.bitmap.SizeChanged.AttachWeakHandler(this.bitmapSizeChanged);
            this.bitmap.Fill(source.bitmap);
            this.palette = source.palette;
            this.region = source.region != null ? source.region.Copy() : null;
        }

        /// <summary>
        /// Runs first in both constructors, so the handler delegate and subjects exist before the
        /// bitmap handler is attached.
        /// </summary>
        private Image() {
            this.bitmapSizeChanged = this.OnBitmapSizeChanged;
            this.paletteChanged = new Subject<NotifyArgs>();
            this.regionChanged = new Subject<NotifyArgs>();
        }

        /// <summary>Gets the image information.</summary>
        /// <value>The image information.</value>
        public Metadata Info {
            get { return this.info; }
        }

        /// <summary>Gets the image bitmap.</summary>
        /// <value>The image bitmap.</value>
        public Bitmap Bitmap {
            get { return this.bitmap; }
        }

        /// <summary>Gets or sets image size.</summary>
        /// <value>Image size.</value>
        public Vector2I Size {
            get { return this.bitmap.Size; }
            // Area gained by growing is filled with the palette's background index, or 0 without a
            // palette.
            set { this.bitmap.Resize(value, ((this.palette != null) ? this.palette.BackgroundColorIndex : (byte) 0)); }
        }

        /// <summary>Gets or sets the color table.</summary>
        /// <value>The color table.</value>
        public ColorPalette Palette {
            get { return this.palette; }
            set {
                // Assigning the current palette again raises no PaletteChanged.
                if (value == this.palette)
                    return;

                this.palette = value;
                this.paletteChanged.Notify(this, NotifyArgs.Empty);
            }
        }

        /// <summary>Gets subject that notifies that palette of the image has been changed.</summary>
        /// <value>Subject that notifies that palette of the image has been changed.</value>
        public Subject<NotifyArgs> PaletteChanged {
            get { return this.paletteChanged; }
        }

        /// <summary>Gets or sets pixels of the origin point area.</summary>
        /// <value>Pixels of the origin point area (value can be null).</value>
        public Region Region {
            get { return this.region; }
            set {
                if (value == this.region)
                    return;

                this.region = value;
                this.regionChanged.Notify(this, NotifyArgs.Empty);
            }
        }

        /// <summary>Gets subject that notifies that pixels of origin area has been changed flag.</summary>
        /// <value>Subject that notifies that pixels of origin area has been changed flag.</value>
        public Subject<NotifyArgs> RegionChanged {
            get { return this.regionChanged; }
        }

        /// <summary>
        /// Creates a copy of the current instance.
        /// </summary>
        /// <returns>Copy of the current instance.</returns>
        public Image CreateCopy() {
            return new Image(this);
        }

        /// <summary>
        /// Keeps the region the same size as the bitmap after a resize or rotation.
        /// </summary>
        private void OnBitmapSizeChanged(object sender, NotifyArgs args) {
            if (this.region == null)
                return;
            this.region.Size = this.bitmap.Size;
        }
    }
}
