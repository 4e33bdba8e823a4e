/*
 * Wraps a model color palette for display, giving it a title and a 48×48 thumbnail of its 256
 * colors. The title is announced again when the project changes or the palette's own title
 * changes. The thumbnail is dropped whenever a palette color changes. Notifications only mark
 * properties as changed; the getters do the work lazily on the next read.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PelneVan.Collections;
using PelneVan.Core;
using PelneVan.Media.Wpf;
using PelneVan.Applications.Pxrite.Model;

namespace PelneVan.Applications.Pxrite.ViewModel
{
    public class ColorPalette : ViewModelBase
    {
        readonly PelneVan.Applications.Pxrite.Model.ColorPalette source;
        readonly PelneVan.Core.Observer observer = new PelneVan.Core.Observer();
        ImageSource thumbnail;

        public ColorPalette(PelneVan.Applications.Pxrite.Model.ColorPalette source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            this.source = source;
            this.observer.Attach(Workspace.Instance.CurrentProjectChanged, (sender, e) => this.PerformUpdateTitle());
            this.observer.Attach(this.source.Info.TitleChanged, (sender, e) => this.PerformUpdateTitle());
            this.observer.Attach(this.source.ColorChanged, (sender, e) => this.InvalidateThumbnail());

            this.PerformUpdateTitle();
            this.InvalidateThumbnail();
        }

        public PelneVan.Applications.Pxrite.Model.ColorPalette Source { get { return this.source; } }

        public string Title
        {
            get
            {
                // An untitled palette used by exactly one image of the current project takes that
                // image's title; with none or several such images it falls through and passes its
                // own empty title to UITextHelper.GetTitle.
                if (string.IsNullOrEmpty(this.source.Info.Title))
                {
                    if (Workspace.Instance.CurrentProject != null)
                    {
                        var images = Workspace.Instance.CurrentProject.Images.Where(item => item.Palette == this.source).ToArray();
                        if (images.Length == 1)
                        {
                            return UITextHelper.GetTitle(images[0].Info.Title);
                        }
                    }
                }
                return UITextHelper.GetTitle(this.source.Info.Title);
            }
        }

        public ImageSource Thumbnail
        {
            get
            {
                // Built on the first read after an invalidation, then cached until the next
                // ColorChanged.
                if (this.thumbnail == null)
                {
                    var visual = new DrawingVisual();
                    using (var d = visual.RenderOpen())
                    {
                        for (var y = 0; y < 16; y++)
                        {
                            for (var x = 0; x < 16; x++)
                            {
                                // Indexes 0–255 fill a 16×16 grid row by row: x=3, y=2 gives index
                                // 35, drawn at (9, 6).
                                var index = (byte)(x + y * 16);
                                var color = new SolidColorBrush(source.GetColor(index).ToWpfColor());
                                var left = x * 3;
                                var top = y * 3;
                                d.DrawRectangle(color, null, new Rect(left, top, 3, 3));
                            }
                        }
                    }

                    // 16 cells of 3 units make 48 per side; at 96 DPI one unit is one pixel.
                    var bmp = new RenderTargetBitmap(48, 48, 96, 96, PixelFormats.Default);
                    bmp.Render(visual);
                    // Under WPF Freezable rules the frozen bitmap is immutable and can be used
                    // from any thread.
                    bmp.Freeze();
                    this.thumbnail = bmp;
                }
                return this.thumbnail;
            }
        }

        //========================================================
        //  表示しているタイトルを更新する。
        //--------------------------------------------------------
        public void PerformUpdateTitle()
        {
            this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Title"));
        }

        void InvalidateThumbnail()
        {
            this.thumbnail = null;
            this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Thumbnail"));
        }
    }
}
