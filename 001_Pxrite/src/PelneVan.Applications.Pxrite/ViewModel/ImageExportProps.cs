/*
 * Adapts a model's export settings for binding. Image format, pixel format and scaling are offered
 * as IntItem choices from three fixed static lists, while output directory, last access time and
 * transparency pass straight through to the model. Each choice getter returns the list entry whose
 * Value equals the model's number. Each setter writes the chosen entry's Value back, casting it to
 * the model enum for the formats. Setters raise a change notification only when the value differs.
 */
namespace PelneVan.Applications.Pxrite.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Model = PelneVan.Applications.Pxrite.Model;

    public class ImageExportProps : ViewModelBase
    {
        /// <summary>
        /// Each Value must match the number of a Model.ImageFormat the model can hold; a value with
        /// no entry makes the getter's First throw InvalidOperationException.
        /// </summary>
        private static readonly IList<IntItem> imageFormats = new List<IntItem>
        {
            new IntItem(1, "BMP"),
            new IntItem(2, "GIF"),
            new IntItem(3, "PNG"),
        };

        private static readonly IList<IntItem> pixelFormats = new List<IntItem>
        {
            new IntItem(1, "Indexed (8-bit)"),
            new IntItem(2, "24-bit"),
            new IntItem(3, "32-bit"),
        };

        /// <summary>
        /// Value is the multiplier itself: model Scaling 8 maps to "x8", while 6 or 7 have no entry
        /// and make the getter throw.
        /// </summary>
        private static readonly IList<IntItem> scalings = new List<IntItem>
        {
            new IntItem(1, "x1"),
            new IntItem(2, "x2"),
            new IntItem(3, "x3"),
            new IntItem(4, "x4"),
            new IntItem(5, "x5"),
            new IntItem(8, "x8"),
            new IntItem(10, "x10"),
            new IntItem(16, "x16"),
        };

        public ImageExportProps(Model.ImageExportProps source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            this.Source = source;
        }

        public Model.ImageExportProps Source { get; private set; }

        /// <summary>
        /// This property is read-only and raises no notification of its own.
        /// </summary>
        public DateTime? LastAccessed
        {
            get { return this.Source.LastAccessed; }
        }

        public string OutputDirectory
        {
            get
            {
                return this.Source.OutputDirectory;
            }
            set
            {
                // string.Equals treats two nulls as equal, so clearing an already empty directory
                // raises nothing.
                if (string.Equals(value, this.OutputDirectory))
                    return;

                this.Source.OutputDirectory = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("OutputDirectory"));
            }
        }

        /// <summary>
        /// This plain auto-property raises no change, so a bound view sees a new list only when it
        /// rereads the property.
        /// </summary>
        public IEnumerable<string> OutputDirectoryList { get; set; }

        public IntItem ImageFormat
        {
            get
            {
                return imageFormats
                    .First(item => item.Value == (int)this.Source.ImageFormat);
            }
            set
            {
                // IntItem does not override equality, so this compares references. An entry taken
                // from ImageFormats matches the current one, but a new IntItem with the same Value
                // does not and is written again. A null value gets past this check and throws at
                // value.Value.
                if (value == this.ImageFormat)
                    return;

                this.Source.ImageFormat = (Model.ImageFormat)value.Value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("ImageFormat"));
            }
        }

        public IEnumerable<IntItem> ImageFormats
        {
            get { return imageFormats; }
        }

        public IntItem PixelFormat
        {
            get
            {
                return pixelFormats
                    .First(item => item.Value == (int)this.Source.PixelFormat);
            }
            set
            {
                if (value == this.PixelFormat)
                    return;

                this.Source.PixelFormat = (Model.PixelFormat)value.Value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("PixelFormat"));
            }
        }

        public IEnumerable<IntItem> PixelFormats
        {
            get { return pixelFormats; }
        }

        public IntItem Scaling
        {
            get
            {
                return scalings
                    .First(item => item.Value == this.Source.Scaling);
            }
            set
            {
                if (value == this.Scaling)
                    return;

                this.Source.Scaling = value.Value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Scaling"));
            }
        }

        public IEnumerable<IntItem> Scalings
        {
            get { return scalings; }
        }

        /// <summary>
        /// Nullable bool allows three states; == treats null as equal to null, so repeated nulls
        /// raise nothing.
        /// </summary>
        public bool? TransparentBackground
        {
            get { return this.Source.TransparentBackground; }
            set
            {
                if (value == this.TransparentBackground)
                    return;

                this.Source.TransparentBackground = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("TransparentBackground"));
            }
        }
    }
}
