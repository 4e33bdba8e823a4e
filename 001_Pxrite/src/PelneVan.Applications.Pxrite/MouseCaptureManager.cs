/*
 * Counts nested Capture and Release calls on one element. The mouse is captured on the first
 * Capture and released only when the count returns to zero.
 */
using System.Windows;

namespace PelneVan.Applications.Pxrite
{
    /// <summary>
    /// 要素のマウスキャプチャを、重なった取得と解放の回数で管理します。
    /// </summary>
    public class MouseCaptureManager
    {
        private readonly UIElement element;
        private int count;

        public MouseCaptureManager(UIElement element)
        {
            this.element = element;
            // Losing capture any other way resets the count, so later Release calls do nothing.
            this.element.LostMouseCapture += (sender, e) => this.count = 0;
        }

        public void Capture()
        {
            if (this.count++ == 0)
            {
                this.element.CaptureMouse();
            }
        }

        public void Release()
        {
            if (this.count > 0 && --this.count == 0)
            {
                this.element.ReleaseMouseCapture();
            }
        }
    }
}
