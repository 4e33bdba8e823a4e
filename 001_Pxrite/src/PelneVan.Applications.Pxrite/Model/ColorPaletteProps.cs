namespace PelneVan.Applications.Pxrite.Model {
    using System;
    using PelneVan.Core;

    /// <summary>
    /// Represents a <see cref="T:PelneVan.Applications.Pxrite.Model.ColorPalette" /> properties.
    /// See: <see href="http://msdn.microsoft.com/en-us/library/aa970268.aspx">Common WPF Patterns: The "Properties" Pattern</see>
    /// </summary>
    public class ColorPaletteProps {
        /// <summary>
        /// Holds an editable snapshot of the palette's Title and BackgroundColorIndex. Edits reach
        /// the palette only through SetTo.
        /// </summary>
        private ColorPalette palette;

        /// <summary>
        /// Holds the subscriptions to the current palette. It is replaced whenever Palette changes,
        /// so an old palette no longer refreshes this instance.
        /// </summary>
        private Observer paletteObserver;

        /// <summary>Initializes a new instance of the <see cref="ColorPaletteProps" /> class.</summary>
        public ColorPaletteProps() {
            this.Updated = new Subject<NotifyArgs>();
        }

        /// <summary>
        /// Gets or sets the <see cref="T:PelneVan.Applications.Pxrite.Model.ColorPalette" /> to change properties.
        /// </summary>
        /// <value>The <see cref="T:PelneVan.Applications.Pxrite.Model.ColorPalette" /> to change properties.</value>
        public ColorPalette Palette {
            get { return this.palette; }
            set {
                // Reassigning the same palette does nothing, not even a reload.
                if (value == this.palette)
                    return;
                if (this.paletteObserver != null) {
                    // Detaching comes before the swap, so events from the old palette can no
                    // longer overwrite these values.
                    this.paletteObserver.DetachAll();
                    this.paletteObserver = null;
                }

                this.palette = value;

                if (this.palette != null) {
                    this.paletteObserver = new Observer();
                    // Any title or background index change on the palette reloads both properties,
                    // discarding unsaved edits here. Color changes are not observed.
                    this.paletteObserver.Attach(this.palette.Info.TitleChanged, (a, b) => this.GetFrom(this.palette));
                    this.paletteObserver.Attach(this.palette.BackgroundColorIndexChanged, (a, b) => this.GetFrom(this.palette));
                    // The initial load fires Updated straight away. Setting Palette to null keeps
                    // the last loaded values.
                    this.GetFrom(this.palette);
                }
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }
        /// <summary>
        /// Gets or sets the background color index.
        /// </summary>
        /// <value>The background color index.</value>
        public byte BackgroundColorIndex { get; set; }

        /// <summary>Gets value that informs that own properties values has been updated.</summary>
        /// <value>Raised value (my be null).</value>
        public Subject<NotifyArgs> Updated { get; private set; }

        /// <summary>
        /// Determines whether the specified <see cref="T:PelneVan.Applications.Pxrite.Model.ColorPaletteProps" /> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="T:PelneVan.Applications.Pxrite.Model.ColorPaletteProps" /> to compare with current instance.</param>
        /// <returns><value>true</value> if the specified <see cref="T:PelneVan.Applications.Pxrite.Model.ColorPaletteProps" /> is equal to this instance; otherwise, <value>false</value>.</returns>
        public bool IsEqualTo(ColorPaletteProps other) {
            if (other == null)
                return false;

            // Ordinal, case-sensitive comparison. Two null titles count as equal.
            if (!string.Equals(other.Title, this.Title, StringComparison.Ordinal))
                return false;
            if (other.BackgroundColorIndex != this.BackgroundColorIndex)
                return false;
            return true;
        }

        /// <summary>
        /// Creates a copy of the current instance.
        /// </summary>
        /// <returns>Copy of the current instance.</returns>
        public ColorPaletteProps Copy() {
            // The copy has no Palette and no observer, and it gets its own Updated subject.
            return new ColorPaletteProps {
                Title = this.Title,
                BackgroundColorIndex = this.BackgroundColorIndex
            };
        }

        /// <summary>Gets properties from specified <see cref="T:PelneVan.Applications.Pxrite.Model.ColorPalette" />.</summary>
        /// <param name="palette">The <see cref="T:PelneVan.Applications.Pxrite.Model.ColorPalette" /> which properties will be copied to current instance.</param>
        /// <exception cref="System.ArgumentNullException">Specified palette has not been specified.</exception>
        public void GetFrom(ColorPalette palette) {
            if (palette == null) {
                throw new ArgumentNullException("palette");
            }

            this.Title = palette.Info.Title;
            this.BackgroundColorIndex = palette.BackgroundColorIndex;
            // Updated fires only after both fields are set, so listeners see a consistent pair.
            this.Updated.Notify(this, NotifyArgs.Empty);
        }

        /// <summary>Copies properties of current instance to specified <see cref="T:PelneVan.Applications.Pxrite.Model.ColorPalette" />.</summary>
        /// <param name="palette">The <see cref="T:PelneVan.Applications.Pxrite.Model.ColorPalette" /> which properties will be changed by current instance.</param>
        /// <exception cref="System.ArgumentNullException">Specified <see cref="T:PelneVan.Applications.Pxrite.Model.ColorPalette" /> has not been set.</exception>
        public void SetTo(ColorPalette palette) {
            if (palette == null) {
                throw new ArgumentNullException("palette");
            }

            palette.Info.Title = this.Title;
            // Goes through the palette's setter, which raises events only when the index differs.
            palette.BackgroundColorIndex = this.BackgroundColorIndex;
        }
    }
}
