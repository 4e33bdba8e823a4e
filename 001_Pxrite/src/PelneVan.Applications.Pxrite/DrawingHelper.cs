/*
 * Draws rectangles and lines inside a WPF guideline set placed half a pen width past each edge
 * coordinate, so that strokes snap to device pixels. Each method pushes the guidelines, draws
 * once, then pops them.
 */
using System.Windows;
using System.Windows.Media;

namespace PelneVan.Applications.Pxrite
{
    /// <summary>
    /// 1 ピクセルの線がデバイスピクセルに揃うよう、ガイドライン付きで描画します。
    /// </summary>
    public static class DrawingHelper
    {
        public static void DrawRectangleWithGuideline(DrawingContext drawingContext, Brush brush, Pen pen, Rect rectangle)
        {
            // A null pen, which means fill only, gets no offset; a 1-pixel pen shifts the
            // guidelines by 0.5.
            var half = pen != null ? pen.Thickness / 2 : 0;
            var guidelines = new GuidelineSet(
                new[] { rectangle.Left + half, rectangle.Right + half },
                new[] { rectangle.Top + half, rectangle.Bottom + half });
            drawingContext.PushGuidelineSet(guidelines);
            drawingContext.DrawRectangle(brush, pen, rectangle);
            drawingContext.Pop();
        }

        public static void DrawLineWithGuideline(DrawingContext drawingContext, Pen pen, Point point0, Point point1)
        {
            var half = pen.Thickness / 2;
            var guidelines = new GuidelineSet(
                new[] { point0.X + half, point1.X + half },
                new[] { point0.Y + half, point1.Y + half });
            drawingContext.PushGuidelineSet(guidelines);
            drawingContext.DrawLine(pen, point0, point1);
            drawingContext.Pop();
        }
    }
}
