/*
 * Groups several undoable operations into one. Append collects the non-null operations in order,
 * Execute runs them in that order, and Undo reverts them newest first, with the macro's own start
 * and end events raised once around the whole batch. InnerOperations is a read-only view over the
 * same list, so operations appended later show up in it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
namespace PelneVan.Operations
{
    /// <summary>
    /// 複数の動作を持つUndo/Redo動作を表現します。
    /// </summary>
    public class MacroOperation
        : UndoableOperation
    {
        #region プロパティ
        /// <summary>
        /// Undo/Redo対象となる動作内容のリストを取得します。
        /// </summary>
        /// <remarks>
        /// 本プロパティで取得できる一覧の順序が変更により再実行時に影響を与える場合、
        /// 常に実行した順序で保持するようにしてください。
        /// </remarks>
        public ReadOnlyCollection<UndoableOperation> InnerOperations { get; private set; }
        #endregion
        #region フィールド
        /// <summary>
        /// 内包する動作を格納するコレクションを格納するフィールドです。
        /// </summary>
        private List<UndoableOperation> innerOperations;
        #endregion
        #region コンストラクタ
        /// <summary>
        /// MacroOperation クラスの新しいインスタンスを初期化します。
        /// </summary>
        public MacroOperation()
        {
            // The read-only wrapper is created over this exact list, so it needs no refreshing
            // after Append. Callers can read the operations but cannot add to or remove from them.
            this.innerOperations = new List<UndoableOperation>();
            this.InnerOperations = new ReadOnlyCollection<UndoableOperation>(this.innerOperations);
        }
        #endregion
        #region メソッド
        /// <summary>
        /// 指定した動作を追加します。
        /// </summary>
        /// <param name="operation">動作を指定します。</param>
        public void Append(UndoableOperation operation)
        {
            // A null operation is skipped without an error, so callers can pass optional
            // operations directly.
            if (operation == null)
            {
                return;
            }
            this.innerOperations.Add(operation);
        }

        /// <summary>
        /// 指定した動作を追加します。
        /// </summary>
        /// <param name="operations">動作を指定します。</param>
        public void Append(IEnumerable<UndoableOperation> operations)
        {
            if (operations == null)
            {
                return;
            }
            // Null entries are filtered out. AddRange enumerates the filtered sequence right away,
            // so the source is read only once, here.
            this.innerOperations.AddRange(operations.Where(op => op != null));
        }

        /// <summary>
        /// Undo/Redo対象となる動作内容を各動作の登録順に実行します。
        /// </summary>
        public override void Execute()
        {
            // Unlike the base Execute, this runs whether or not ExecuteMethod is set, and the
            // macro's own delegates are not called. An empty macro still raises both events. Each
            // inner operation also raises its own events.
            this.OnOperationStart(EventArgs.Empty);
            foreach (var operation in this.innerOperations)
            {
                operation.Execute();
            }
            this.OnOperationEnd(EventArgs.Empty);
        }

        /// <summary>
        /// Undo/Redoの実行内容を各動作の逆順で取り消します。
        /// </summary>
        public override void Undo()
        {
            this.OnOperationStart(EventArgs.Empty);
            // AsEnumerable makes this the LINQ Reverse, which yields a reversed sequence;
            // List.Reverse would reverse the stored list in place and return nothing. For
            // operations A, B, C the undo order is C, B, A, so each undo sees the state its own
            // Execute left behind.
            foreach (var operation in this.innerOperations.AsEnumerable().Reverse())
            {
                operation.Undo();
            }
            this.OnOperationEnd(EventArgs.Empty);
        }
        #endregion
    }
}
