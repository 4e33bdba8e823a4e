/*
 * An undoable step made of two delegates, ExecuteMethod and UndoMethod, whose calls are bracketed
 * by OperationStart and OperationEnd events. Visible, Label and Time are descriptive data carried
 * with the step. The history reads Visible to decide where an undo or redo stops and whether to
 * raise its change event. Execute and Undo are virtual so a composite operation can replace the
 * delegate calls.
 */
using System;
namespace PelneVan.Operations
{
    /// <summary>
    /// Undo/Redoに対応した動作を表現します。
    /// </summary>
    public class UndoableOperation
    {
        #region イベント
        /// <summary>
        /// Undo/Redoの動作が開始された際に発生するイベントを取得します。
        /// </summary>
        public event EventHandler OperationStart;
        /// <summary>
        /// Undo/Redoの動作が終了した際に発生するイベントを取得します。
        /// </summary>
        public event EventHandler OperationEnd;
        #endregion

        #region プロパティ
        /// <summary>
        /// 動作が表示されているかどうかを取得/設定します。
        /// </summary>
        public bool Visible { get; set; }
        /// <summary>
        /// 動作が行われた時間を取得/設定します。
        /// </summary>
        public DateTime? Time { get; set; }
        /// <summary>
        /// Undo/Redo動作を説明する名前を取得/設定します。
        /// </summary>
        public string Label { get; set; }
        /// <summary>
        /// Undo/Redo対象となる動作内容を表現するデリゲートを取得/設定します。
        /// </summary>
        public Action ExecuteMethod { get; set; }
        /// <summary>
        /// Undo/Redo対象となる動作の取り消し内容を表現するデリゲートを取得/設定します。
        /// </summary>
        public Action UndoMethod { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// Undo/Redoに対応した新しいインスタンスを初期化します。
        /// </summary>
        public UndoableOperation()
        {
            // New operations are visible by default, so each one counts as its own user-facing
            // step in the history unless a caller sets Visible to false.
            this.Visible = true;
        }
        #endregion

        #region メソッド
        #region パブリック
        /// <summary>
        /// Undo/Redoの動作を実行します。
        /// </summary>
        public virtual void Execute()
        {
            // Without an ExecuteMethod the call does nothing and raises neither event.
            if (this.ExecuteMethod == null)
            {
                return;
            }
            this.OnOperationStart(EventArgs.Empty);
            // If the delegate throws, OperationEnd is not raised, so subscribers may see a start
            // without a matching end.
            this.ExecuteMethod();
            this.OnOperationEnd(EventArgs.Empty);
        }
        /// <summary>
        /// Undo/Redoの実行内容を取り消します。
        /// </summary>
        public virtual void Undo()
        {
            // Same rule as Execute: no UndoMethod means no action and no events.
            if (this.UndoMethod == null)
            {
                return;
            }
            this.OnOperationStart(EventArgs.Empty);
            this.UndoMethod();
            this.OnOperationEnd(EventArgs.Empty);
        }
        #endregion
        #region プロテクテッド
        /// <summary>
        /// OperationStartイベントを発生させます。
        /// </summary>
        /// <param name="e">イベントに関するデータが格納されたEventArgsオブジェクト。</param>
        protected virtual void OnOperationStart(EventArgs e)
        {
            // The handler is copied to a local so the null check and the call see the same
            // delegate even if a subscriber detaches in between.
            var handler = this.OperationStart;
            if (handler == null)
            {
                return;
            }
            handler(this, e);
        }
        /// <summary>
        /// OperationEndイベントを発生させます。
        /// </summary>
        /// <param name="e">イベントに関するデータが格納されたEventArgsオブジェクト。</param>
        protected virtual void OnOperationEnd(EventArgs e)
        {
            // Same copy-then-invoke pattern as OperationStart.
            var handler = this.OperationEnd;
            if (handler == null)
            {
                return;
            }
            handler(this, e);
        }
        #endregion
        #endregion
    }
}
