/*
 * Keeps an undo stack and a redo stack of operations. Recording a new operation pushes it onto the
 * undo stack and empties the redo stack, and Undo and Redo move operations between the two stacks.
 * Both keep going past invisible operations until they have handled a visible one. Between
 * BeginMacro and CloseMacro, appended operations go into one MacroOperation, which is then
 * recorded as a single entry. UnsavedOperationCount goes up on every push to the undo stack and
 * down on every undo, and can also be adjusted by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace PelneVan.Operations
{
    /// <summary>
    /// 操作履歴の情報と履歴に行われた操作の実行を管理するためのクラスを提供します。
    /// </summary>
    public class UndoableOperationHistory
    {
        #region イベント
        /// <summary>
        /// 操作履歴の内容に変更があった際に発生するイベントを取得します。
        /// </summary>
        public event EventHandler HistoryChanged;
        #endregion
        #region プロパティ
        /// <summary>
        /// 操作の取り消しが可能かどうかを取得します。
        /// </summary>
        public bool CanUndo
        {
            get
            {
                // False while a macro is being recorded even when entries exist, so a half-built
                // macro can never sit next to an undo. CanRedo below follows the same rule.
                return this.undoStack.Count > 0 && this.currentMacro == null;
            }
        }
        /// <summary>
        /// 操作のやり直しが可能かどうかを取得します。
        /// </summary>
        public bool CanRedo
        {
            get
            {
                return this.redoStack.Count > 0 && this.currentMacro == null;
            }
        }
        /// <summary>
        /// 操作の総数を取得します。
        /// </summary>
        public int OperationCount
        {
            // Counts top-level entries only, so a macro holding five operations counts as one.
            get { return this.undoStack.Count + this.redoStack.Count; }
        }
        /// <summary>
        /// 操作の取り消しが可能な操作の一覧を、古い操作から順に取得します。
        /// </summary>
        public IEnumerable<UndoableOperation> Undos
        {
            // A Stack enumerates newest first, so reversing it lists the oldest operation first.
            get { return this.undoStack.Reverse(); }
        }
        /// <summary>
        /// 最後に行われた操作で次の操作の取り消しが可能な操作を取得します。取り消しの操作が不可能な場合はnullを返します。
        /// </summary>
        public UndoableOperation PreviousOperation
        {
            // The newest undoable entry whether or not it is visible. Null when the stack is
            // empty.
            get { return GetNext(this.undoStack); }
        }
        /// <summary>
        /// 最後に行われた操作で次の表示された操作の取り消しが可能な操作を取得します。
        /// 取り消しの操作が不可能な場合はnullを返します。
        /// </summary>
        public UndoableOperation PreviousVisibleOperation
        {
            // The newest visible entry, which may sit below invisible ones. It is null when the
            // stack is empty or holds no visible entry.
            get { return GetNextVisible(this.undoStack); }
        }
        /// <summary>
        /// 操作のやり直しが可能な操作の一覧を取得します。先頭の要素が次にやり直しを行う操作です。
        /// </summary>
        public IEnumerable<UndoableOperation> Redos
        {
            // Enumerated top first, so the first item is the one the next Redo will execute.
            get { return this.redoStack; }
        }
        /// <summary>
        /// 次に行われるやり直し操作を取得します。やり直し操作が不可能な場合はnullを返します。
        /// </summary>
        public UndoableOperation NextOperation
        {
            get { return GetNext(this.redoStack); }
        }
        /// <summary>
        /// 最後に行われた操作で次の表示された操作のやり直しが可能な操作を取得します。
        /// やり直しの操作が不可能な場合はnullを返します。
        /// </summary>
        public UndoableOperation NextVisibleOperation
        {
            get { return GetNextVisible(this.redoStack); }
        }
        /// <summary>
        /// 変更後に保存されていない操作の総数を取得します。
        /// </summary>
        public int UnsavedOperationCount { get; private set; }
        #endregion
        #region コンストラクタ
        /// <summary>
        /// 新しい操作履歴に関する情報を持つインスタンスを初期化します。
        /// </summary>
        public UndoableOperationHistory()
        {
            this.undoStack = new Stack<UndoableOperation>();
            this.redoStack = new Stack<UndoableOperation>();
        }
        #endregion
        #region メソッド
        #region 操作
        /// <summary>
        /// 保持している情報をクリアします。
        /// </summary>
        public void Clear()
        {
            // With nothing to clear, the call returns without raising HistoryChanged. Otherwise an
            // in-progress macro is also dropped without being recorded. UnsavedOperationCount is
            // left as it is.
            if (!this.undoStack.Any() && !this.redoStack.Any() && this.currentMacro == null)
            {
                return;
            }
            this.undoStack.Clear();
            this.redoStack.Clear();
            this.currentMacro = null;
            this.OnHistoryChanged(EventArgs.Empty);
        }
        /// <summary>
        /// 指定された動作を、操作履歴の最後に登録します。
        /// </summary>
        /// <param name="operation">操作履歴として登録する動作を指定します。</param>
        public void Append(UndoableOperation operation)
        {
            // A null operation is ignored: nothing is recorded and no event is raised.
            if (operation == null)
            {
                return;
            }
            // 記録中のマクロが存在する場合はその操作を優先的に累積させる。
            if (this.currentMacro != null)
            {
                // While recording a macro, the operation joins the macro instead. The redo stack,
                // the counter and the event are not touched until CloseMacro.
                this.currentMacro.Append(operation);
                return;
            }
            // 履歴をクリア
            this.redoStack.Clear();
            // 操作履歴に登録
            this.undoStack.Push(operation);
            // The counter rises for invisible operations too, even though no event is raised for
            // them.
            this.UnsavedOperationCount++;
            // 表示状態であれば更新を通知
            if (operation.Visible)
            {
                // Invisible operations change the stacks silently, so listeners only hear about
                // steps the user can see.
                this.OnHistoryChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// 指定した動作を実行し、操作の履歴へ登録します。
        /// </summary>
        /// <param name="operation">操作履歴として登録する動作を指定します。</param>
        /// <returns>動作の実行に成功した場合はtrue、それ以外の場合はfalseを返します。</returns>
        public bool Execute(UndoableOperation operation)
        {
            if (operation == null)
            {
                return false;
            }
            // Passes the operation's own Label back in, so its name stays the same.
            return this.Execute(operation.Label, operation);
        }
        /// <summary>
        /// 指定した動作を実行し、操作の履歴へ指定した名前で登録します。
        /// </summary>
        /// <param name="label">操作履歴として認識するための名前。</param>
        /// <param name="operation">操作履歴として登録する動作を指定します。</param>
        /// <returns>動作の実行に成功した場合はtrue、それ以外の場合はfalseを返します。</returns>
        public bool Execute(string label, UndoableOperation operation)
        {
            if (operation == null)
            {
                return false;
            }
            // The given label overwrites any existing Label, null included.
            operation.Label = label;
            // 実行
            operation.Execute();
            // 登録
            this.Append(operation);
            // The operation is executed before it is appended, so one whose delegate throws is
            // never recorded. True means only that a non-null operation was run and recorded, even
            // if it had no ExecuteMethod.
            return true;
        }
        /// <summary>
        /// 最後に行った操作を取り消します。
        /// </summary>
        public void Undo()
        {
            // Undoできない場合は処理を抜ける
            if (!this.CanUndo)
            {
                // Also taken while a macro is being recorded.
                return;
            }
            // 表示状態の操作を取り消すまで繰り返す
            do
            {
                // スタックから最後に行われた項目を取り出す。
                var operation = this.undoStack.Pop();
                // 操作を巻き戻す
                operation.Undo();
                // Each undone entry lowers the counter. The loop stops after the first visible
                // entry, so invisible entries recorded after it are undone along with it. With the
                // stack bottom-to-top V1, V2, I1, one Undo reverts I1 and then V2 and leaves V1.
                // If only invisible entries remain, all are undone and no event fires.
                this.UnsavedOperationCount--;
                // 取り消しした項目をRedoスタックに移動する。
                this.redoStack.Push(operation);
                // 表示状態であれば更新を通知
                if (operation.Visible)
                {
                    this.OnHistoryChanged(EventArgs.Empty);
                    break;
                }
            } while (this.undoStack.Count > 0);
        }
        /// <summary>
        /// 最後に行った取り消し操作をやり直します。
        /// </summary>
        public void Redo()
        {
            // Redoできない場合は処理を抜ける
            if (!this.CanRedo)
            {
                return;
            }
            // 表示状態の操作をやり直すまで繰り返す
            do
            {
                // スタックから最後に取り消された項目を取り出す。
                var operation = this.redoStack.Pop();
                // 操作をやり直す。
                operation.Execute();
                // Each redone entry raises the counter again. The loop stops at the first visible
                // entry it executes: with the redo stack top-to-bottom I1, V1, one Redo executes
                // I1, then V1, and stops.
                this.UnsavedOperationCount++;
                // 実行した項目をUndoスタックに移動する。
                this.undoStack.Push(operation);
                // 表示状態であれば更新を通知
                if (operation.Visible)
                {
                    this.OnHistoryChanged(EventArgs.Empty);
                    break;
                }
            } while (this.redoStack.Count > 0);
        }
        /// <summary>
        /// 現在記録されている保存されていない操作の総数をクリア（0に）します。
        /// </summary>
        public void ResetUnsavedOperationCount()
        {
            // Resetting makes the current state the zero point. Undoing after a reset drives the
            // count below zero, for example 0 to -1, and a later Redo brings it back to 0.
            this.UnsavedOperationCount = 0;
        }
        /// <summary>
        /// 現在記録されている保存されていない操作の総数を加算（+1）します。
        /// </summary>
        public void IncrementUnsavedOperationCount()
        {
            // Manual adjustments for changes made outside Append, Undo and Redo.
            this.UnsavedOperationCount++;
        }
        /// <summary>
        /// 現在記録されている保存されていない操作の総数を減算（-1）します。
        /// </summary>
        public void DecrementUnsavedOperationCount()
        {
            // There is no lower bound, so the value can go negative.
            this.UnsavedOperationCount--;
        }
        #endregion
        #region マクロ
        /// <summary>
        /// 複数の記録をまとめてUndo/Redo操作が行うようにその記録を開始します。
        /// </summary>
        /// <param name="label">マクロ操作の名称を指定します。</param>
        /// <exception cref="System.InvalidOperationException">すでにマクロの記録を行っている場合はこの例外が発生します。</exception>
        /// <remarks>
        /// マクロ記録中は、開始以降に登録したUndo/Redo操作の登録を抑止し、
        /// マクロ記録完了時に一括してUndo/Redo操作が行えるように操作の履歴へ登録します。
        /// 重複してこのメソッドを呼び出した場合は例外InvalidOperationExceptionが発生します。
        /// </remarks>
        public void BeginMacro(string label)
        {
            if (this.currentMacro != null)
            {
                // Macros cannot be nested: a second BeginMacro before CloseMacro throws.
                throw new InvalidOperationException("Cannot begin a new macro.");
            }
            // From here on, Append sends operations into this macro instead of the stacks.
            this.currentMacro = new MacroOperation()
            {
                Label = label,
            };
        }
        /// <summary>
        /// マクロ記録の終了と同時に履歴への記録を行います。
        /// </summary>
        /// <remarks>記録中のマクロが存在しない場合は何もしません。</remarks>
        public void CloseMacro()
        {
            if (this.currentMacro == null)
            {
                return;
            }
            // The field is cleared before Append is called, so Append treats the macro as a normal
            // entry instead of adding it to itself. It is then pushed onto the undo stack, the
            // redo stack is emptied and HistoryChanged fires, because the macro is visible by
            // default. An empty macro is recorded as well.
            var macro = this.currentMacro;
            this.currentMacro = null;
            this.Append(macro);
        }
        #endregion
        #region プロテクテッド
        #region イベント
        /// <summary>
        /// HistoryChangedイベントを発生させます。
        /// </summary>
        /// <param name="e">イベントに関するデータが格納されたEventArgsオブジェクト。</param>
        protected virtual void OnHistoryChanged(EventArgs e)
        {
            // Copies the handler to a local for the same null-check-then-call reason as in
            // UndoableOperation.
            var handler = this.HistoryChanged;
            if (handler == null)
            {
                return;
            }
            handler(this, e);
        }
        #endregion
        #endregion
        #region プライベート
        private static UndoableOperation GetNext(Stack<UndoableOperation> stack)
        {
            // Guards the call below, because Peek on an empty Stack throws
            // InvalidOperationException.
            if (stack.Count <= 0)
            {
                return null;
            }
            return stack.Peek();
        }
        private static UndoableOperation GetNextVisible(Stack<UndoableOperation> stack)
        {
            if (stack.Count <= 0)
            {
                return null;
            }
            // Scans newest first and returns the first visible entry, or null if none is visible.
            return stack.FirstOrDefault(op => op.Visible);
        }
        #endregion
        #endregion
        #region フィールド
        /// <summary>
        /// 操作の履歴管理に利用するフィールドです。
        /// </summary>
        private Stack<UndoableOperation> undoStack;
        /// <summary>
        /// 操作の実行の取り消しの履歴管理に利用するフィールドです。
        /// </summary>
        private Stack<UndoableOperation> redoStack;
        /// <summary>
        /// 記録中のマクロ操作を格納するフィールドです。
        /// </summary>
        private MacroOperation currentMacro;
        #endregion
    }
}
