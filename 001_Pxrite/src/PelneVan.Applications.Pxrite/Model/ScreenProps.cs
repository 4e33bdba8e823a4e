/*
 * Holds an editable copy of a screen's title, size, background color and background transparency.
 * While it is bound through the Screen property, every change event on the screen reloads the
 * values through GetFrom, which then raises Updated. SetTo writes the values back. IsEqualTo and
 * Copy let a caller compare edited values with the current ones.
 */
namespace PelneVan.Applications.Pxrite.Model
{
    using PelneVan.Core;
    using PelneVan.Media;

    /// <summary>
    /// スクリーン画面のページのパラメータです。
    /// </summary>
    public class ScreenProps
    {
        private Screen screen;
        /// <summary>
        /// This holds the subscriptions to the bound screen's events, so they can be detached when
        /// the binding changes.
        /// </summary>
        private Observer screenObserver;

        public ScreenProps()
        {
            this.Updated = new Subject<NotifyArgs>();
        }

        /// <summary>
        /// このパラメータと対応付けられた <see cref="Screen"/>。
        /// </summary>
        public Screen Screen
        {
            get { return screen; }
            set
            {
                // Assigning the same screen again does nothing, so no second set of subscriptions
                // is attached.
                if (value != screen)
                {
                    if (screenObserver != null)
                    {
                        // The old subscriptions are detached first, so a previously bound screen
                        // can no longer overwrite these values.
                        screenObserver.DetachAll();
                        screenObserver = null;
                    }

                    screen = value;

                    // Assigning null only unbinds. The last loaded values are kept.
                    if (screen != null)
                    {
                        screenObserver = new Observer();
                        screenObserver.Attach(screen.Info.TitleChanged, (a, b) => GetFrom(screen));
                        screenObserver.Attach(screen.SizeChanged, (a, b) => GetFrom(screen));
                        screenObserver.Attach(screen.BackgroundColorChanged, (a, b) => GetFrom(screen));
                        screenObserver.Attach(screen.TransparentBackgroundChanged, (a, b) => GetFrom(screen));
                        // The values load immediately, so the properties reflect the new screen
                        // without waiting for an event.
                        GetFrom(screen);
                    }
                }
            }
        }

        /// <summary>
        /// 画面のレイヤやファイル出力に使われるタイトル。
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// スクリーンの大きさ（ドット単位）。
        /// </summary>
        public Vector2I Size { get; set; }

        /// <summary>
        /// 背景色。
        /// </summary>
        public Rgba32Color BackgroundColor { get; set; }

        /// <summary>
        /// 背景色の透過の有無。
        /// </summary>
        public bool TransparentBackground { get; set; }

        /// <summary>
        /// 更新された時に通知される <see cref="Subject{T}"/> を返します。
        /// </summary>
        public Subject<NotifyArgs> Updated { get; private set; }

        /// <summary>
        /// このインスタンスが指定された <see cref="ScreenProps"/> の内容と等しいかを調べます。
        /// </summary>
        /// <param name="other"><see cref="ScreenProps"/>。</param>
        /// <returns>指定された <see cref="ScreenProps"/> と同じならば true。異なるならば false。</returns>
        public bool IsEqualTo(ScreenProps other)
        {
            if (other == null)
                return false;
            // Titles are compared ordinally, so case differences count, and two null titles are
            // equal.
            if (!string.Equals(other.Title, Title, System.StringComparison.Ordinal))
                return false;
            if (Size != other.Size)
                return false;
            if (BackgroundColor != other.BackgroundColor)
                return false;
            if (TransparentBackground != other.TransparentBackground)
                return false;

            return true;
        }

        /// <summary>
        /// The copy has its own empty Updated subject and no bound screen, so it can be edited
        /// without triggering reloads.
        /// </summary>
        public ScreenProps Copy()
        {
            return new ScreenProps
            {
                Title = Title,
                Size = Size,
                BackgroundColor = BackgroundColor,
                TransparentBackground = TransparentBackground,
            };
        }

        /// <summary>
        /// このインスタンスの値を、指定された <see cref="Screen"/> の値で上書きします。
        /// </summary>
        /// <param name="screen"><see cref="Screen"/>。</param>
        public void GetFrom(Screen screen)
        {
            if (screen == null)
                throw new System.ArgumentNullException("screen");

            Title = screen.Info.Title;
            Size = screen.Size;
            BackgroundColor = screen.BackgroundColor;
            TransparentBackground = screen.TransparentBackground;

            // This notification fires on every call, whether or not any value actually changed.
            Updated.Notify(this, NotifyArgs.Empty);
        }

        /// <summary>
        /// 指定された <see cref="Screen"/> の値を、このインスタンスの値で上書きします。
        /// </summary>
        /// <param name="screen"><see cref="Screen"/>。</param>
        public void SetTo(Screen screen)
        {
            if (screen == null)
                throw new System.ArgumentNullException("screen");

            // The values are written one property at a time, and nothing is raised by this method
            // itself.
            screen.Info.Title = Title;
            screen.Size = Size;
            screen.BackgroundColor = BackgroundColor;
            screen.TransparentBackground = TransparentBackground;
        }
    }
}
