/*
 * One frame of an AnimationClip: a top-left position on the owning screen and a play duration,
 * with its size borrowed from the clip. Location and Duration raise their change notifications
 * only when the value actually changes. Index and Sprites are not stored but worked out on each
 * read, from the owner's frame list and from the screen's sprites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelneVan.Collections;
using PelneVan.Core;
using PelneVan.Media;
namespace PelneVan.Applications.Pxrite.Model
{
    /// <summary>
    /// アニメーションデータクリップに登録されたフレームを表現します。
    /// </summary>
    public class AnimationClipFrame : IScreenObject
    {
        #region プロパティ
        /// <summary>
        /// 所有するアニメーションデータクリップを取得します。
        /// </summary>
        public AnimationClip Owner
        {
            get { return this.owner; }
        }

        /// <summary>
        /// このフレームが何番目のフレームであるかを表す0から始まるインデックスを取得します。
        /// </summary>
        public Int32 Index
        {
            // Found by searching the owner's Frames on each read, so it follows reordering. The
            // constructor does not add the frame to that list; the caller has to add it.
            get { return this.owner.Frames.IndexOf(this); }
        }

        /// <summary>
        /// 画面上のこの画像の左上の座標を取得/設定します。
        /// </summary>
        public Vector2I Location
        {
            get
            {
                return this.location;
            }
            set
            {
                if (value == this.location)
                {
                    return;
                }
                this.location = value;
                // Notification only on a real change, sent after the field is updated.
                this.locationChanged.Notify(this, NotifyArgs.Empty);
            }
        }

        /// <summary>
        /// フレームの大きさを取得します。
        /// </summary>
        public Vector2I Size
        {
            // Not stored per frame: resizing the clip resizes all its frames at once.
            get { return this.owner.Size; }
        }

        /// <summary>
        /// 画面上で再生される時間を取得/設定します。
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                return this.duration;
            }
            set
            {
                if (value == this.duration)
                {
                    return;
                }
                this.duration = value;
                // Same notify-on-change rule as Location.
                this.durationChanged.Notify(this, NotifyArgs.Empty);
            }
        }

        /// <summary>
        /// 重なっているスプライトを取得します。
        /// </summary>
        public IEnumerable<Sprite> Sprites
        {
            get
            {
                // 表示されているスプライトを取得
                var target = new Rect2I(this.location, this.owner.Size);
                // The frame's rectangle is taken from its location and the clip size when the
                // property is read.
                Screen screen = this.owner.Owner;
                // The Where query is deferred, so the screen's sprites are filtered only when the
                // result is enumerated, using each sprite's location and size at that time. A
                // sprite that only partly overlaps the frame is included.
                return screen.Sprites.Where(x => new Rect2I(x.Location, x.Size).Intersects(target));
            }
        }

        /// <summary>
        /// このフレームの位置が変更された際に発生する通知を受信する購読者を取得します。
        /// </summary>
        public Subject<NotifyArgs> LocationChanged
        {
            get { return this.locationChanged; }
        }
        /// <summary>
        /// このフレームの再生時間が変更された際に発生する通知を受信する購読者を取得します。
        /// </summary>
        public Subject<NotifyArgs> DurationChanged
        {
            get { return this.durationChanged; }
        }
        #endregion
        #region フィールド
        /// <summary>
        /// フレームを持つアニメーションクリップ
        /// </summary>
        private readonly AnimationClip owner;
        /// <summary>
        /// 画面上の位置が変更された際の通知を送信する通知者
        /// </summary>
        private readonly Subject<NotifyArgs> locationChanged;
        /// <summary>
        /// 再生時間が変更された際の通知を送信する通知者
        /// </summary>
        private readonly Subject<NotifyArgs> durationChanged;
        /// <summary>
        /// 画面上の左上の位置
        /// </summary>
        private Vector2I location;
        /// <summary>
        /// 再生時間
        /// </summary>
        private TimeSpan duration;
        #endregion
        #region コンストラクタ
        /// <summary>
        /// 所有するアニメーションデータクリップを指定して、
        /// AnimationClipFrameクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="owner">所有するアニメーションデータクリップを指定します。</param>
        public AnimationClipFrame(AnimationClip owner)
        {
            if (owner == null)
            {
                // Every frame needs a clip, because Size, Index and Sprites all read from it.
                throw new ArgumentNullException("owner");
            }
            this.owner = owner;
            this.locationChanged = new Subject<NotifyArgs>();
            // Location starts at (0, 0) and Duration at zero until a caller sets them.
            this.durationChanged = new Subject<NotifyArgs>();
        }
        #endregion
    }
}
