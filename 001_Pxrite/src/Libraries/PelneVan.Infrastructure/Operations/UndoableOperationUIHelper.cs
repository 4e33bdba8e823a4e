/*
 * Builds a display caption from a prefix and an operation's Label, leaving out whichever part is
 * missing.
 */
namespace PelneVan.Operations
{
    /// <summary>
    /// Undo/Redo操作がもつ情報に対する拡張メソッドを提供します。
    /// </summary>
    public static class UndoableOperationUIHelper
    {
        #region メソッド
        /// <summary>
        /// Undo/Redo操作の記録名をもとにキャプションを作成します。
        /// </summary>
        /// <param name="operation">対象となる操作を指定します。</param>
        /// <param name="label">キャプションの先頭に付ける操作の名前を指定します。</param>
        /// <returns>記録名をもとに組み合わせたキャプションを返します。</returns>
        /// <remarks>
        /// 記録名と操作の名前が指定されていない場合は空文字列を返します。
        /// いずれか一方が指定されていない場合は指定されている名前の文字列を返します。
        /// 記録名と操作の名前がどちらも指定されていた場合は
        /// 両者を「操作の名前 - 記録名」とした文字列を返します。
        /// </remarks>
        public static string MakeCaption(this UndoableOperation operation, string label)
        {
            if (operation == null
                || string.IsNullOrEmpty(operation.Label))
            {
                // A null operation or a missing Label falls back to the prefix alone, and a null
                // prefix becomes an empty string.
                return label ?? string.Empty;
            }
            if (string.IsNullOrEmpty(label))
            {
                return operation.Label;
            }
            // Both parts present: prefix "Undo" with Label "Draw" gives "Undo - Draw". The null
            // format provider means the current culture is used.
            return string.Format(null, "{0} - {1}", label, operation.Label);
        }
        #endregion
    }
}
