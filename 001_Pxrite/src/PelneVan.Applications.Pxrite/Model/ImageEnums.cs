/*
 * Options for flipping and rotating images, plus the file format and pixel format used when
 * exporting.
 */
namespace PelneVan.Applications.Pxrite.Model
{
    public enum FlipMode
    {
        Horizontal,
        Vertical,
    }

    public enum ImageRotateMode
    {
        Clockwise,
        Counterclockwise,
    }

    public enum ImageFormat
    {
        Bmp = 1,
        Gif = 2,
        Png = 3,
    }

    public enum PixelFormat
    {
        Indexed8 = 1,
        Bgr24 = 2,
        Bgra32 = 3,
    }
}
