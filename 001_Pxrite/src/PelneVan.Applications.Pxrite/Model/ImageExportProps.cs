namespace PelneVan.Applications.Pxrite.Model {
    using System;

    /// <summary>Represents settings used in image export operation.</summary>
    public class ImageExportProps {
        /// <summary>Initializes a new instance of the <see cref="ImageExportProps">ImageExportProps</see> class.</summary>
        public ImageExportProps() {
            // LastAccessed, OutputDirectory and TransparentBackground are left null here, so
            // readers must handle the unset case apart from false or empty.
            this.ImageFormat = ImageFormat.Png;
            this.PixelFormat = PixelFormat.Indexed8;
            // Not range-checked here: zero or negative values are stored as given.
            this.Scaling = 1;
        }

        /// <summary>Gets or sets the date when the project has been opened.</summary>
        /// <value>The date when the project has been opened.</value>
        public DateTime? LastAccessed { get; set; }

        /// <summary>Gets or sets the export directory path (may be null).</summary>
        /// <value>The export directory path (may be null).</value>
        public string OutputDirectory { get; set; }

        /// <summary>Gets or sets the image format.</summary>
        /// <value>The image format.</value>
        public ImageFormat ImageFormat { get; set; }

        /// <summary>Gets or sets the pixel format.</summary>
        /// <value>The pixel format.</value>
        public PixelFormat PixelFormat { get; set; }

        /// <summary>Gets or sets the image scaling.</summary>
        /// <value>The image scaling.</value>
        public int Scaling { get; set; }

        /// <summary>Gets or sets value that indicates whether the background color is transparent.</summary>
        /// <value>Value that indicates whether the background color is transparent.</value>
        public bool? TransparentBackground { get; set; }
    }
}
