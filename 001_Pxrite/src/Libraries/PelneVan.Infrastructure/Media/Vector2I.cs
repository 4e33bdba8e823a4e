using System;
namespace PelneVan.Media
{
    /// <summary>
    /// 整数の2つの整数成分からなるベクトルを表します。
    /// </summary>
    public struct Vector2I : IEquatable<Vector2I>
    {
        #region 定数
        /// <summary>
        /// すべての要素値が0に設定された 2次元ベクトルのインスタンスを取得します。
        /// </summary>
        public static readonly Vector2I Zero = new Vector2I();
        #endregion

        #region プロパティ
        /// <summary>
        /// ベクトルのX座標を整数で取得/設定します。
        /// </summary>
        public int X
        {
            get { return this.x; }
            set { this.x = value; }
        }
        private int x;

        /// <summary>
        /// ベクトルのY座標を整数で取得/設定します。
        /// </summary>
        public int Y
        {
            get { return this.y; }
            set { this.y = value; }
        }
        private int y;

        /// <summary>
        /// 2次元ベクトルのX座標とY座標のどちらの値も0であるかを判定します。
        /// </summary>
        public bool IsZero
        {
            get { return this.X == 0 && this.Y == 0; }
        }

        /// <summary>
        /// 2次元ベクトルの長さが1.0の単位ベクトルかどうかを判定します。
        /// </summary>
        public bool IsUnit
        {
            // double.Epsilon is the smallest positive double, so this is effectively an exact
            // comparison. With integer components, only (±1, 0) and (0, ±1) have length exactly 1.
            get { return Math.Abs(this.Length - 1.0) <= double.Epsilon; }
        }

        /// <summary>
        /// 2次元ベクトルの絶対的な長さを取得します。
        /// </summary>
        public double Length
        {
            // For example, (3, 4) has length 5.
            get { return Math.Sqrt(this.LengthSquared); }
        }

        /// <summary>
        /// 2次元ベクトルの絶対的な長さの二乗値を取得します。
        /// </summary>
        public double LengthSquared
        {
            get 
            { 
                // The initial 0 is overwritten by DotRef, because the out parameter only needs a
                // variable to write to.
                var value = 0;
                // The squares are summed in int and only then widened to double. ref this passes
                // the struct itself without copying it.
                Vector2I.DotRef(ref this, ref this, out value);
                return value;
            }
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// Vector2I 構造体の指定した値を使用して、新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="x">新しい Vector2I の X 座標を表す値を指定します。</param>
        /// <param name="y">新しい Vector2I の Y 座標を表す値を指定します。</param>
        public Vector2I(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
        #endregion

        #region オペレーター
        /// <summary>
        /// 2つのVector2I構造体が等しいか判定します。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>左右のオペランドが等しい場合は true、それ以外の場合は false を返します。</returns>
        public static bool operator ==(Vector2I lhs, Vector2I rhs)
        {
            // Two vectors are equal only when both components match. Both Equals overloads rely on
            // this operator.
            return (lhs.x == rhs.x) && (lhs.y == rhs.y);
        }

        /// <summary>
        /// 2つのVector2I構造体が等しくないか判定します。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>左右のオペランドが等しくない場合は true、それ以外の場合は false を返します。</returns>
        public static bool operator !=(Vector2I lhs, Vector2I rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Vector2I構造体の指定した値を反転した値のVector2Iを返します。
        /// </summary>
        /// <param name="value">反転させたい値。</param>
        /// <returns>反転された値からなるVector2I構造体。</returns>
        public static Vector2I operator -(Vector2I value)
        {
            // Each component is negated, so (2, -3) becomes (-2, 3).
            return new Vector2I(
                -value.x,
                -value.y);
        }

        /// <summary>
        /// 整数を指定したVector2I構造体の加算を行うオペレーターです。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>指定されたVector2I構造体の値に各整数を加算した値からなるVector2I構造体。</returns>
        public static Vector2I operator +(Vector2I lhs, int rhs)
        {
            // The scalar is added to both components: (2, 3) + 1 gives (3, 4).
            return new Vector2I(
                lhs.x + rhs,
                lhs.y + rhs);
        }

        /// <summary>
        /// 2つのVector2I構造体を加算する演算子。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>左右のVector2I構造体の値を加算した値からなるVector2I構造体。</returns>
        public static Vector2I operator +(Vector2I lhs, Vector2I rhs)
        {
            return new Vector2I(
                lhs.x + rhs.x,
                lhs.y + rhs.y);
        }

        /// <summary>
        /// 整数を指定したVector2I構造体の減算を行うオペレーターです。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>指定されたVector2I構造体の値に各整数を減算した値からなるVector2I構造体。</returns>
        public static Vector2I operator -(Vector2I lhs, int rhs)
        {
            // The scalar is subtracted from both components: (2, 3) - 1 gives (1, 2).
            return new Vector2I(
                lhs.x - rhs,
                lhs.y - rhs);
        }

        /// <summary>
        /// 2つのVector2I構造体を減算する演算子。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>左右のVector2I構造体の値を減算した値からなるVector2I構造体。</returns>
        public static Vector2I operator -(Vector2I lhs, Vector2I rhs)
        {
            return new Vector2I(
                lhs.x - rhs.x,
                lhs.y - rhs.y);
        }

        /// <summary>
        /// 整数を指定したVector2I構造体の乗算を行うオペレーターです。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>指定されたVector2I構造体の値に各整数を乗算した値からなるVector2I構造体。</returns>
        public static Vector2I operator *(Vector2I lhs, int rhs)
        {
            // Both components are scaled: (2, 3) * 2 gives (4, 6).
            return new Vector2I(
                lhs.x * rhs,
                lhs.y * rhs);
        }

        /// <summary>
        /// Vector2I構造体を指定された整数で除算するオペレーターです。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>Vector2I構造体の値を各整数で除算した値からなるVector2I構造体。</returns>
        public static Vector2I operator /(Vector2I lhs, int rhs)
        {
            // Integer division truncates toward zero in each component, so (7, -7) / 2 gives (3,
            // -3). A divisor of 0 throws DivideByZeroException.
            return new Vector2I(
                lhs.x / rhs,
                lhs.y / rhs);
        }

        /// <summary>
        /// Vector2I構造体の指定した値を反転した値のVector2Iを返します。
        /// </summary>
        /// <param name="value">反転させたい値。</param>
        /// <returns>反転された値からなるVector2I構造体。</returns>
        public static Vector2I Negate(Vector2I value)
        {
            // The named static methods below only forward to the operators, so the operators alone
            // define their results.
            return -value;
        }

        /// <summary>
        /// 整数を指定したVector2I構造体の加算を行うオペレーターです。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>指定されたVector2I構造体の値に各整数を加算した値からなるVector2I構造体。</returns>
        public static Vector2I Add(Vector2I lhs, int rhs)
        {
            return lhs + rhs;
        }

        /// <summary>
        /// 2つのVector2I構造体を加算する演算子。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>左右のVector2I構造体の値を加算した値からなるVector2I構造体。</returns>
        public static Vector2I Add(Vector2I lhs, Vector2I rhs)
        {
            return lhs + rhs;
        }

        /// <summary>
        /// 整数を指定したVector2I構造体の減算を行うオペレーターです。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>指定されたVector2I構造体の値に各整数を減算した値からなるVector2I構造体。</returns>
        public static Vector2I Subtract(Vector2I lhs, int rhs)
        {
            return lhs - rhs;
        }

        /// <summary>
        /// 2つのVector2I構造体を減算する演算子。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>左右のVector2I構造体の値を減算した値からなるVector2I構造体。</returns>
        public static Vector2I Subtract(Vector2I lhs, Vector2I rhs)
        {
            return lhs - rhs;
        }

        /// <summary>
        /// 整数を指定したVector2I構造体の乗算を行うオペレーターです。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>指定されたVector2I構造体の値に各整数を乗算した値からなるVector2I構造体。</returns>
        public static Vector2I Multiply(Vector2I lhs, int rhs)
        {
            return lhs * rhs;
        }

        /// <summary>
        /// Vector2I構造体を指定された整数で除算するオペレーターです。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>Vector2I構造体の値を各整数で除算した値からなるVector2I構造体。</returns>
        public static Vector2I Divide(Vector2I lhs, int rhs)
        {
            return lhs / rhs;
        }

        /// <summary>
        /// 2つのVector2I構造体のドット積（内積）を計算します。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>指定した2つのVector2I構造体のドット積を返します。</returns>
        public static int Dot(Vector2I lhs, Vector2I rhs)
        {
            var value = 0;
            Vector2I.DotRef(ref lhs, ref rhs, out value);
            return value;
        }

        /// <summary>
        /// 2つの Vector2I 構造体のドット積（内積）を参照渡しで計算します。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <param name="result">2つのベクトルのドット積が格納されます。</param>
        public static void DotRef(ref Vector2I lhs, ref Vector2I rhs, out int result)
        {
            // (1, 2) · (3, 4) = 3 + 8 = 11. Perpendicular vectors give 0.
            result = (lhs.x * rhs.x) + (lhs.y * rhs.y);
        }

        /// <summary>
        /// 2つのVector2I構造体のクロス積（外積）を計算します。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <returns>2つのベクトルのクロス積を返します。</returns>
        public static int Cross(Vector2I lhs, Vector2I rhs)
        {
            var value = 0;
            Vector2I.CrossRef(ref lhs, ref rhs, out value);
            return value;
        }

        /// <summary>
        /// 2つの Vector2I 構造体のクロス積（外積）を参照渡しで計算します。
        /// </summary>
        /// <param name="lhs">オペランドの左側。</param>
        /// <param name="rhs">オペランドの右側。</param>
        /// <param name="result">2つのベクトルのクロス積が格納されます。</param>
        public static void CrossRef(ref Vector2I lhs, ref Vector2I rhs, out int result)
        {
            // This is the z part of the 3D cross product. (1, 0) × (0, 1) gives 1, swapping the
            // operands gives -1, and parallel vectors give 0.
            result = (lhs.x * rhs.y) - (lhs.y * rhs.x);
        }

        /// <summary>
        /// Vector2I構造体の指定した値の絶対値を返します。
        /// </summary>
        /// <param name="value">座標からなるVector2I構造体。</param>
        /// <returns>変換された絶対値からなるVector2I構造体。</returns>
        public static Vector2I Abs(Vector2I value)
        {
            // value is a local copy, so Abs changes only what is returned, not the caller's
            // vector.
            value.Abs();
            return value;
        }

        /// <summary>
        /// Vector2I構造体を比較して最小値を抜き出したベクトルを返します。
        /// </summary>
        /// <param name="lhs">左側の構造体。</param>
        /// <param name="rhs">右側の構造体。</param>
        /// <returns>2つの構造体から最小値を抜き出したベクトル。</returns>
        public static Vector2I Min(Vector2I lhs, Vector2I rhs)
        {
            var value = Vector2I.Zero;
            // The initial Zero is overwritten, because MinRef assigns both fields.
            Vector2I.MinRef(ref lhs, ref rhs, out value);
            return value;
        }

        /// <summary>
        /// Vector2I構造体を参照渡しで比較して最小値を抜き出します。
        /// </summary>
        /// <param name="lhs">左側の構造体。</param>
        /// <param name="rhs">右側の構造体。</param>
        /// <param name="result">2つの構造体から最小値が抜き出されたベクトルが格納されます。</param>
        public static void MinRef(ref Vector2I lhs, ref Vector2I rhs, out Vector2I result)
        {
            // The minimum is taken per component, so the result may match neither input: (1, 5)
            // and (3, 2) give (1, 2). Both fields must be assigned here for the out parameter to
            // count as definitely assigned.
            result.x = Math.Min(lhs.x, rhs.x);
            result.y = Math.Min(lhs.y, rhs.y);
        }

        /// <summary>
        /// Vector2I構造体を比較して最大値を抜き出したベクトルを返します。
        /// </summary>
        /// <param name="lhs">左側の構造体。</param>
        /// <param name="rhs">右側の構造体。</param>
        /// <returns>2つの構造体から最大値を抜き出したベクトル。</returns>
        public static Vector2I Max(Vector2I lhs, Vector2I rhs)
        {
            var value = Vector2I.Zero;
            Vector2I.MaxRef(ref lhs, ref rhs, out value);
            return value;
        }

        /// <summary>
        /// Vector2I構造体を参照渡しで比較して最大値を抜き出します。
        /// </summary>
        /// <param name="lhs">左側の構造体。</param>
        /// <param name="rhs">右側の構造体。</param>
        /// <param name="result">2つの構造体から最大値が抜き出されたベクトルが格納されます。</param>
        public static void MaxRef(ref Vector2I lhs, ref Vector2I rhs, out Vector2I result)
        {
            // The maximum is also taken per component: (1, 5) and (3, 2) give (3, 5).
            result.x = Math.Max(lhs.x, rhs.x);
            result.y = Math.Max(lhs.y, rhs.y);
        }
        #endregion

        #region メソッド
        /// <summary>
        /// 現在のベクトルと指定されたオブジェクトを比較し、その値が等しい場合に true を返します。
        /// </summary>
        /// <param name="obj">現在のベクトルと比較するオブジェクトを指定します。</param>
        /// <returns>現在のベクトルの値が指定したオブジェクトと同じ場合は true、それ以外の場合は false を返します。</returns>
        public override bool Equals(object obj)
        {
            // The type test comes before the unboxing cast, so null or any other type returns
            // false instead of throwing.
            return (obj is Vector2I) && ((Vector2I)obj == this);
        }

        /// <summary>
        /// このベクトルのハッシュ値を計算します。
        /// </summary>
        /// <returns>計算されたハッシュ値を返します。</returns>
        public override int GetHashCode()
        {
            // Equal vectors always get equal hashes. Vectors with the same component sum share a
            // hash; (1, 2) and (2, 1) both give 3.
            return (this.x + this.y) % int.MaxValue;
        }

        /// <summary>
        /// 現在のベクトルを文字列形式に変換します。
        /// </summary>
        /// <returns>現在の各座標を文字列形式で表現した文字列。</returns>
        public override string ToString()
        {
            // The doubled braces are literal braces, so (3, 4) prints as "{3, 4}". A null provider
            // formats the numbers with the current culture.
            return string.Format(null, "{{{0}, {1}}}", this.x, this.y);
        }

        /// <summary>
        /// 現在のベクトルと指定されたベクトルを比較し、その値が等しい場合に true を返します。
        /// </summary>
        /// <param name="other">現在のベクトルと比較するベクトルを指定します。</param>
        /// <returns>現在のベクトルの値が指定したベクトルと同じ場合は true、それ以外の場合は false を返します。</returns>
        public bool Equals(Vector2I other)
        {
            // This applies the same rule as == without boxing.
            return other == this;
        }

        /// <summary>
        /// 現在のVector2I構造体のドット積（内積）を返します。
        /// </summary>
        /// <param name="value">ドット積を計算するための値。</param>
        /// <returns>指定した2つのVector2I構造体のドット積を返します。</returns>
        public int Dot(Vector2I value)
        {
            var val = 0;
            // ref this passes the current struct without copying it.
            Vector2I.DotRef(ref this, ref value, out val);
            return val;
        }

        /// <summary>
        /// 現在のVector2I構造体のクロス積（外積）を返します。
        /// </summary>
        /// <param name="value">クロス積を計算するための値。</param>
        /// <returns>指定した2つのVector2I構造体のクロス積を返します。</returns>
        public int Cross(Vector2I value)
        {
            var val = 0;
            Vector2I.CrossRef(ref this, ref value, out val);
            return val;
        }

        /// <summary>
        /// 現在のベクトルを構成する各成分の絶対値の値を計算します。
        /// </summary>
        public void Abs()
        {
            // This changes the instance in place. Math.Abs throws OverflowException for
            // int.MinValue, which has no positive int counterpart.
            this.x = Math.Abs(this.x);
            this.y = Math.Abs(this.y);
        }
        #endregion
    }
}
