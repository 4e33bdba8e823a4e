/*
 * A named animation clip owned by one Screen. It holds a frame list, metadata and a pixel size
 * that every one of its frames shares. The size is checked with Screen.IsValidSize both in the
 * constructor and in the setter, and a real change is announced through the SizeChanged subject.
 * The owner, metadata, frame list and subject are fixed at construction, and only the size can be
 * replaced.
 */
using System;
using PelneVan.Collections;
using PelneVan.Core;
using PelneVan.Media;
namespace PelneVan.Applications.Pxrite.Model
{
    /// <summary>
    /// 画面に登録されるアニメーションデータクリップを表現します。
    /// </summary>
    public class AnimationClip
    {
        #region プロパティ
        /// <summary>
        /// 所有する画面データを取得します。
        /// </summary>
        public Screen Owner
        {
            get { return this.owner; }
        }
        /// <summary>
        /// このアニメーションクリップに関するメタ情報を取得します。
        /// </summary>
        public Metadata Info
        {
            get { return this.info; }
        }
        /// <summary>
        /// アニメーションクリップの大きさを取得/設定します。
        /// </summary>
        public Vector2I Size
        {
            get { return this.size; }
            set
            {
                // The range check runs before the equality check, so an invalid value throws even
                // if it equals the current size.
                if (!Screen.IsValidSize(value))
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                // Assigning the current size again sends no notification.
                if (value == this.size)
                {
                    return;
                }
                this.size = value;
                // Subscribers are notified after the field is updated, so they read the new Size.
                // Frames read the clip's size directly, so they follow the change without extra
                // work.
                this.sizeChanged.Notify(this, NotifyArgs.Empty);
            }
        }
        /// <summary>
        /// アニメーションクリップに登録されているフレームのリストを取得します。
        /// </summary>
        public ObservableCollection<AnimationClipFrame> Frames
        {
            get
            {
                // The same collection instance is returned every time, and frames are added or
                // removed through it directly.
                return this.frames;
            }
        }
        /// <summary>
        /// 大きさが変更された際に発生する通知を受信する購読者を取得します。
        /// </summary>
        public Subject<NotifyArgs> SizeChanged
        {
            get { return this.sizeChanged; }
        }
        #endregion
        #region フィールド
        /// <summary>
        /// 所有する画面データ
        /// </summary>
        private readonly Screen owner;
        /// <summary>
        /// このアニメーションデータクリップのメタ情報
        /// </summary>
        private readonly Metadata info;
        /// <summary>
        /// アニメーションに登録されたフレームのリスト
        /// </summary>
        private readonly ObservableCollection<AnimationClipFrame> frames;
        /// <summary>
        /// 大きさが変更された際の通知を送信する通知者
        /// </summary>
        private readonly Subject<NotifyArgs> sizeChanged;
        /// <summary>
        /// このアニメーションクリップの大きさ
        /// </summary>
        private Vector2I size;
        #endregion
        #region コンストラクタ
        /// <summary>
        /// アニメーションクリップの指定した大きさを使用して、
        /// AnimationClipクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="owner">所有する画面データを指定します。</param>
        /// <param name="size">アニメーションクリップの大きさを指定します。</param>
        public AnimationClip(Screen owner, Vector2I size)
        {
            if (owner == null)
            {
                // A clip always has an owner, which lets frames reach the screen's sprites through
                // Owner.
                throw new ArgumentNullException("owner");
            }
            if (!Screen.IsValidSize(size))
            {
                // The same validation as the Size setter, so no clip ever exists with a size that
                // IsValidSize rejects.
                throw new ArgumentOutOfRangeException("size");
            }
            this.owner = owner;
            this.size = size;
            this.info = new Metadata();
            this.frames = new ObservableCollection<AnimationClipFrame>();
            // Frames start out empty, and Size holds the validated value without raising a
            // notification.
            this.sizeChanged = new Subject<NotifyArgs>();
        }
        #endregion
    }
}
