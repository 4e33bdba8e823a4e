/*
 * Wraps one model image for data binding, exposing its title, size text, sprite count, texture and
 * thumbnail dimensions. One Observer, set up in the constructor, listens for three events: the
 * title change, the bitmap size change and the texture cache update. Each handler raises the names
 * of the properties computed from that source. The texture is fetched lazily from the workspace
 * cache and kept until a cache update clears it. SpriteCount is raised only when a caller invokes
 * UpdateView.
 */
namespace PelneVan.Applications.Pxrite.ViewModel
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Media;
    using PelneVan.Collections;
    using PelneVan.Core;
    using PelneVan.Media;
    using Model = PelneVan.Applications.Pxrite.Model;

    public class Image : ViewModelBase
    {
        private readonly Model.Image source;
        private readonly Observer observer;

        private ImageSource texture;

        public Image(Model.Image source)
        {
            // A null model is rejected here, before any event subscription is made.
            if (source == null)
                throw new ArgumentNullException("source");

            this.source = source;
            this.observer = new Observer();
            this.observer.Attach(
                this.source.Info.TitleChanged,
                (sender, args) =>
                {
                    OnPropertyChanged(new PropertyChangedEventArgs("Title"));
                });
            this.observer.Attach(
                this.source.Bitmap.SizeChanged,
                (sender, args) =>
                {
                    OnPropertyChanged(new PropertyChangedEventArgs("SizeText"));
                    OnPropertyChanged(new PropertyChangedEventArgs("ThumbnailWidth"));
                    OnPropertyChanged(new PropertyChangedEventArgs("ThumbnailHeight"));
                });
            this.observer.Attach(
                Workspace.Instance.TextureCache.TextureUpdated,
                (sender, args) =>
                {
                    // The handler ignores its arguments, so every Image drops its texture on each
                    // cache update, whichever image changed.
                    this.InvalidateTexture();
                });
        }

        public Model.Image Source
        {
            get { return this.source; }
        }

        public string Title
        {
            get { return UITextHelper.GetTitle(this.source.Info.Title); }
        }

        public string SizeText
        {
            get
            {
                var size = this.source.Size;
                // A null format provider uses the current culture, so a 32 by 16 image gives "32 x
                // 16".
                return string.Format(null, "{0} x {1}", size.X, size.Y);
            }
        }

        public int SpriteCount
        {
            get
            {
                // With no open project there are no sprites to count, so zero is returned.
                if (Workspace.Instance.CurrentProject == null)
                    return 0;

                return Workspace.Instance.CurrentProject.FindSprites(this.source).Count();
            }
        }

        public ImageSource Texture
        {
            get
            {
                // The cached texture is reused until InvalidateTexture clears it; the next read
                // asks the cache again.
                if (this.texture == null)
                    this.texture = Workspace.Instance.TextureCache.GetTexture(this.source);

                return this.texture;
            }
        }

        public int ThumbnailWidth
        {
            get { return this.ThumbnailSize.X; }
        }

        public int ThumbnailHeight
        {
            get { return this.ThumbnailSize.Y; }
        }

        /// <summary>
        /// ThumbnailWidth and ThumbnailHeight both read this, which is why the size-change handler
        /// raises both names.
        /// </summary>
        private Vector2I ThumbnailSize
        {
            get { return SizeHelper.GetThumbnailSize(this.source.Size, new Vector2I(64, 48)); }
        }

        /// <summary>
        /// The sprite count depends on the project and has no event here, so the owner must call
        /// this after sprites change.
        /// </summary>
        public void UpdateView()
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs("SpriteCount"));
        }

        private void InvalidateTexture()
        {
            // The field is cleared before the notification, so a bound view that rereads Texture
            // gets a fresh one from the cache.
            this.texture = null;
            this.OnPropertyChanged(new PropertyChangedEventArgs("Texture"));
        }
    }
}
