using System;

using PelneVan.Media;

namespace PelneVan.Applications.Pxrite.Model
{
    /// <summary>
    /// Represents a color can used to draw.
    /// </summary>
    public class ToolColorData
    {
        /// <summary>
        /// Color index in the palette.
        /// </summary>
        public Byte ColorIndex
        {
            // Being a Byte, the index can only address palette entries 0 through 255.
            get;set;
        }

        /// <summary>
        /// Graphic color.
        /// </summary>
        public Rgba32Color Color
        {
            get;set;
        }

        /// <summary>
        /// The flag to indicate the color is new in the palette.
        /// </summary>
        public Boolean IsNewColor
        {
            get;set;
        }
    }
}
