namespace PelneVan.Applications.Pxrite.Model {
    using System;
    using PelneVan.Core;
    using PelneVan.Media;

    /// <summary>
    /// Represents a image properties.
    /// See: <see href="http://msdn.microsoft.com/en-us/library/aa970268.aspx">Common WPF Patterns: The "Properties" Pattern</see>
    /// </summary>
    public class ImageProps {
        /// <summary>
        /// Holds an editable snapshot of the image's title, size and palette. Edits reach the image
        /// only through SetTo.
        /// </summary>
        private Image image;

        private Observer imageObserver;

        /// <summary>Initializes a new instance of the <see cref="ImageProps" /> class.</summary>
        public ImageProps() {
            this.Updated = new Subject<NotifyArgs>();
        }

        /// <summary>
        /// Gets or sets the <see cref="Image" /> to change properties.
        /// </summary>
        /// <value>The <see cref="Image" /> to change properties.</value>
        public Image Image {
            get { return this.image; }
            set {
                // Reassigning the same image does nothing, not even a reload.
                if (value == this.image)
                    return;
                if (this.imageObserver != null) {
                    // Detaching comes before the swap, so events from the old image can no longer
                    // overwrite these values.
                    this.imageObserver.DetachAll();
                    this.imageObserver = null;
                }

                this.image = value;

                if (this.image != null) {
                    this.imageObserver = new Observer();
                    // A title change, a bitmap size change or a palette replacement reloads
                    // everything here, discarding unsaved edits. Edits to the palette's colors are
                    // not observed.
                    this.imageObserver.Attach(this.image.Info.TitleChanged, (a, b) => this.GetFrom(this.image));
                    this.imageObserver.Attach(this.image.Bitmap.SizeChanged, (a, b) => this.GetFrom(this.image));
                    this.imageObserver.Attach(this.image.PaletteChanged, (a, b) => this.GetFrom(this.image));
                    // The initial load fires Updated straight away. Setting Image to null keeps
                    // the last loaded values.
                    this.GetFrom(this.image);
                }
            }
        }

        /// <summary>
        /// Gets or sets title.
        /// </summary>
        /// <value>Title.</value>
        public string Title { get; set; }

        /// <summary>Gets or sets the image size.</summary>
        /// <value>The image size.</value>
        public Vector2I Size { get; set; }

        /// <summary>Gets or sets the palette to be set to new image.</summary>
        /// <value>The palette to be set to new image.</value>
        public ColorPalette Palette { get; set; }

        /// <summary>Gets or sets the copy palette flag.</summary>
        /// <value>The copy palette flag.</value>
        public bool CopyPalette { get; set; }

        /// <summary>Gets value that informs that own properties values has been updated.</summary>
        /// <value>Raised value (my be null).</value>
        public Subject<NotifyArgs> Updated { get; private set; }

        /// <summary>
        /// Determines whether the specified <see cref="ImageProps" /> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="ImageProps" /> to compare with current instance.</param>
        /// <returns><value>true</value> if the specified <see cref="ImageProps" /> is equal to this instance; otherwise, <value>false</value>.</returns>
        public bool IsEqualTo(ImageProps other) {
            if (other == null)
                return false;

            // Ordinal, case-sensitive comparison. Two null titles count as equal.
            if (!string.Equals(other.Title, this.Title, StringComparison.Ordinal))
                return false;
            if (other.Size != this.Size)
                return false;
            // Compared by reference, since ColorPalette defines no equality of its own, so an
            // identical palette in another instance counts as different.
            if (other.Palette != this.Palette)
                return false;
            if (other.CopyPalette != this.CopyPalette)
                return false;
            return true;
        }

        /// <summary>
        /// Creates a copy of the current instance.
        /// </summary>
        /// <returns>Copy of the current instance.</returns>
        public ImageProps Copy() {
            // Shallow copy: the copy shares the same palette instance. It has no image or
            // observer, and it gets its own Updated subject.
            return new ImageProps {
                Title = this.Title,
                Size = this.Size,
                Palette = this.Palette,
                CopyPalette = this.CopyPalette,
            };
        }

        /// <summary>Gets properties from specified <see cref="Image" />.</summary>
        /// <param name="image">The <see cref="Image" /> which properties will be copied to current instance.</param>
        /// <exception cref="System.ArgumentNullException">Specified image has been set to null.</exception>
        public void GetFrom(Image image) {
            if (image == null) {
                throw new ArgumentNullException("image");
            }

            this.Title = image.Info.Title;
            this.Size = image.Size;
            // CopyPalette is neither loaded here nor written by SetTo, so it keeps whatever the
            // caller set.
            this.Palette = image.Palette;
            // Updated fires only after all fields are set.
            this.Updated.Notify(this, NotifyArgs.Empty);
        }

        /// <summary>Copies properties of current instance to specified <see cref="Image" />.</summary>
        /// <param name="image">The <see cref="Image" /> which properties will be changed by current instance.</param>
        /// <exception cref="System.ArgumentNullException">Specified image has been set to null.</exception>
        public void SetTo(Image image) {
            if (image == null) {
                throw new ArgumentNullException("image");
            }

            image.Info.Title = this.Title;
            image.Size = this.Size;
            image.Palette = this.Palette;
        }
    }
}
