namespace PelneVan.Applications.Pxrite.Model
{
    using PelneVan.Media;

    /// <summary>
    /// 点群の内包矩形範囲と選択状態を表す矩形を操作します。
    /// </summary>
    public class SelectionRect
    {
        /// <summary>
        /// 選択領域が存在するかどうかを取得します。
        /// </summary>
        public bool HasSelection
        {
            // This is true only during a selection with a non-empty rectangle. After EndSelection
            // it is false, although Bounds keeps the last rectangle.
            get { return Selecting ? !Bounds.IsEmpty : false; }
        }

        public bool Selecting { get; private set; }

        /// <summary>
        /// 現在の選択開始点を表すベクトルを取得します。
        /// このベクトルは左上が原点 (0, 0) となる 2D 座標で定義されます。
        /// </summary>
        // 選択開始点が原点 (0, 0) ではない例:
        // +-----------------------+  <- スクリーン範囲
        // |
        // |         P1*---------+
        // |          |         |
        // |          |         |
        // |          +---------+
        // |
        // +-----------------------+
        //             ^
        //             |_ この点が開始点 P1
        //
        public Vector2I StartPoint { get; private set; }

        public Vector2I EndPoint { get; private set; }

        public Rect2I Bounds { get; private set; }

        /// <summary>
        /// 範囲選択を開始。
        /// </summary>
        /// <param name="point">開始点。左上が原点 (0, 0) となる 2D 座標で定義されます。</param>
        public void StartSelection(Vector2I point)
        {
            Selecting = true;
            StartPoint = point;
            // Bounds starts as the rectangle from the start point to itself.
            UpdateSelection(point);
        }

        // 選択終了点が原点 (0, 0) ではない例:
        // +-----------------------+  <- スクリーン範囲
        // |
        // |     P0+-------+
        // |       |       |
        // |       |       |
        // |       +-------*P1
        // |
        // |
        // +-----------------------+  
        //                     ^
        //                     |
        //                     |_ この点が終了点 P1
        //
        /// <summary>
        /// 範囲選択を終了。
        /// </summary>
        /// <param name="point">終了点。左上が原点 (0, 0) となる 2D 座標で定義されます。</param>
        /// <returns>選択された <see cref="Rect2I"/>。選択範囲がない場合は Empty。</returns>
        public Rect2I EndSelection(Vector2I point)
        {
            // Without a selection in progress nothing updates, and the previous Bounds is
            // returned.
            UpdateSelection(point);
            Selecting = false;

            return Bounds;
        }

        /// <summary>
        /// 範囲選択の終了点を更新します。
        /// </summary>
        /// <param name="point">終了点。左上が原点 (0, 0) となる 2D 座標で定義されます。</param>
        public void UpdateSelection(Vector2I point)
        {
            // Points that arrive outside a selection are ignored, and Bounds stays until the next
            // StartSelection.
            if (Selecting)
            {
                EndPoint = point;
                Bounds = Rect2I.CreateBounds(StartPoint, EndPoint);
            }
        }
    }
}
