namespace PelneVan.Applications.Pxrite.Model {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PelneVan.Core;
    using PelneVan.Media;

    /// <summary>
    /// Represents a color palette.
    /// </summary>
    public class ColorPalette {
        /// <summary>Gets the 'Normal mode' default background color.</summary>
        /// <value>The 'Normal mode' default background color.</value>
        public static Rgba32Color DefaultBackgroundColor {
            get { return Rgba32Colors.White; }
        }
        /// <summary>Gets the 'Normal mode' default foreground (line) color.</summary>
        /// <value>The 'Normal mode' default foreground (line) color.</value>
        public static Rgba32Color DefaultForegroundColor {
            get { return Rgba32Color.FromRgb(38, 38, 38); }
        }

        /// <summary>Gets the count of colors in a palette.</summary>
        /// <value>The count of colors in a palette.</value>
        public static int ColorCount {
            // 256 covers every byte value 0..255, so GetColor and SetColor need no range check on
            // their byte index.
            get { return 256; }
        }

        private readonly Metadata info;
        /// <summary>
        /// Always holds exactly ColorCount entries, since both constructors either build ColorCount
        /// entries or copy a palette that has them. Fill enforces the length, so any byte is a
        /// valid index.
        /// </summary>
        private readonly Rgba32Color[] colors;
        private byte backgroundColorIndex;

        private readonly Subject<NotifyArgs> backgroundColorIndexChanged;
        private readonly Subject<NotifyArgs> colorChanged;

        /// <summary>Initializes a new instance of the ColorPalette class with default settings.</summary>
        public ColorPalette()
            : this(null) { }

        /// <summary>Initializes a new instance of the ColorPalette class with same settings as specified source have.</summary>
        /// <param name="source">Instance whose settings should be applied to new instance or null.</param>
        public ColorPalette(ColorPalette source) {
            if (source != null) {
                // The new palette gets its own array, so later edits to either palette do not
                // affect the other.
                this.colors = source.CopyColors();
            } else {
                this.colors = new Rgba32Color[ColorCount];
                for (int i = 0; i < this.colors.Length; i++) {
                    this.colors[i] = Rgba32Colors.Black;
                }
            }

            // Info comes from CreateCopy rather than being the source's Metadata object.
            this.info = (source != null) ? source.Info.CreateCopy() : new Metadata();
            this.backgroundColorIndex = (source != null) ? source.backgroundColorIndex : (byte) 0;

            // Subjects are always new, so subscribers of the source palette are not carried over
            // to the copy.
            this.backgroundColorIndexChanged = new Subject<NotifyArgs>();
            this.colorChanged = new Subject<NotifyArgs>();
        }

        /// <summary>Gets the palette information.</summary>
        /// <value>The palette information.</value>
        public Metadata Info {
            get { return this.info; }
        }

        /// <summary>Gets or sets the background color index.</summary>
        /// <value>The background color index.</value>
        public byte BackgroundColorIndex {
            get { return backgroundColorIndex; }
            set {
                // Assigning the current index raises no notification.
                if (value == this.backgroundColorIndex)
                    return;
                this.backgroundColorIndex = value;
                // A background change is also reported through ColorChanged, so listeners of
                // ColorChanged alone still see it. BackgroundColorIndexChanged fires first.
                this.backgroundColorIndexChanged.Notify(this, NotifyArgs.Empty);
                this.colorChanged.Notify(this, NotifyArgs.Empty);
            }
        }

        /// <summary>Gets subject that notifies that background color index has been changed.</summary>
        /// <value>Subject that notifies that background color index has been changed.</value>
        public Subject<NotifyArgs> BackgroundColorIndexChanged {
            get { return this.backgroundColorIndexChanged; }
        }

        /// <summary>Gets subject that notifies that color has been changed.</summary>
        /// <value>Subject that notifies that color has been changed.</value>
        public Subject<NotifyArgs> ColorChanged {
            get { return this.colorChanged; }
        }

        /// <summary>
        /// Finds unused color indices. 
        /// </summary>
        /// <param name="bitmaps">Bitmaps (can contain null values).</param>
        /// <returns>Indices of unused colors.</returns>
        public static IEnumerable<byte> FindUnusedColorIndices(IEnumerable<Bitmap> bitmaps) {
            if (bitmaps == null) {
                throw new ArgumentNullException("bitmaps");
            }

            var counter = new ColorCounter();
            // Null bitmaps are skipped.
            foreach (var bitmap in bitmaps.Where(x => (x != null))) {
                bitmap.CountColors(counter);
            }

            // All bitmaps are counted before returning, but the filter runs lazily against the
            // captured counter each time the result is enumerated. With no bitmaps, every index
            // from ByteIndices is returned.
            return (from i in Indices.ByteIndices()
                where (!counter.Contains(i))
                select i);
        }

        /// <summary>Copy colors.</summary>
        /// <returns>New array with duplicates of (<see cref="Rgba32Color">Rgba32Color</see>) colors.</returns>
        public Rgba32Color[] CopyColors() {
            // Returns a new array, so callers may modify it without touching the palette.
            return this.colors.ToArray();
        }

        /// <summary>
        /// Finds the index of the specified color.
        /// </summary>
        /// <param name="value">The color to locate.</param>
        /// <returns>The index of color found in the palette. Returns -1 if the color doesn't exist.</returns>
        public int FindColor(Rgba32Color value) {
            // Returns the first match when a color occurs more than once. Colors stored by
            // Fill(Rgba32Color[]) and SetColor went through ToRgb, so a value not normalized the
            // same way may give -1.
            return Array.IndexOf(this.colors, value);
        }

        /// <summary>
        /// Gets the color at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The color.</returns>
        public Rgba32Color GetColor(byte index) {
            return this.colors[index];
        }

        /// <summary>Copies the specified colors to the palette.</summary>
        /// <param name="value">The colors to copy.</param>
        public void Fill(Rgba32Color[] value) {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            // The length must match exactly, so every slot is overwritten.
            if (value.Length != this.colors.Length) {
                throw new ArgumentException("Invalid array length.", "value");
            }

            for (int i = 0; i < colors.Length; i++) {
                this.colors[i] = value[i].ToRgb<Rgba32Color>();
            }
            // Raises one notification for the whole fill, even when no color actually changed.
            this.colorChanged.Notify(this, NotifyArgs.Empty);
        }

        /// <summary>Copies the specified source palette to the palette.</summary>
        /// <param name="source">The source palette.</param>
        public void Fill(ColorPalette source) {
            if (source == null) {
                throw new ArgumentNullException("source");
            }

            // Goes through the property, so both events fire if the index differs. ColorChanged
            // then fires again below, possibly twice in one call.
            this.BackgroundColorIndex = source.backgroundColorIndex;

            for (int i = 0; i < this.colors.Length; i++) {
                this.colors[i] = source.colors[i];
            }
            this.colorChanged.Notify(this, NotifyArgs.Empty);
        }

        /// <summary>Sets a color at the specified index.</summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The color.</param>
        public void SetColor(byte index, Rgba32Color value) {
            // The comparison happens after normalization, so a value that normalizes to the stored
            // color raises nothing.
            var normalized = value.ToRgb<Rgba32Color>();
            if (normalized == this.colors[index])
                return;

            this.colors[index] = normalized;
            this.colorChanged.Notify(this, NotifyArgs.Empty);
        }
    }
}
